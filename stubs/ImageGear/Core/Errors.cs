// Stand-in for the ImageGear imaging SDK: errors and warnings.
using System;
using System.Globalization;

namespace ImageGear.Core
{
	public enum ImGearErrorCodes
	{
		NONE = 0,
		TYPE_MISMATCH,
		INAPPROPRIATE_MODE,
		REGISTRY_ERROR,
		FileNotFound,
		FileFormatInvalid,
		MetadataNotFound,
		PageNotFound,
	}

	public class ImGearException : Exception
	{
		readonly ImGearErrorCodes errorCode;

		public ImGearException(ImGearErrorCodes errorCode, string message)
			: base(message)
		{
			this.errorCode = errorCode;
		}

		public ImGearErrorCodes ErrorCode { get { return errorCode; } }

		/// <summary>Throws an ImGearException whose message is the code's name.</summary>
		public static void ThrowError(ImGearErrorCodes errorCode)
		{
			throw new ImGearException(errorCode, errorCode.ToString());
		}

		/// <summary>Throws an ImGearException; args, if any, are formatted into message ({0}, {1}, ...).</summary>
		public static void ThrowError(ImGearErrorCodes errorCode, string message, params object[] args)
		{
			if (message == null)
				message = errorCode.ToString();
			else if (args != null && args.Length > 0)
			{
				try { message = string.Format(CultureInfo.InvariantCulture, message, args); }
				catch (FormatException) { }
			}
			throw new ImGearException(errorCode, message);
		}
	}

	public class ImGearWarning
	{
		readonly ImGearErrorCodes errorCode;
		readonly string description;

		public ImGearWarning(ImGearErrorCodes errorCode, string description)
		{
			this.errorCode = errorCode;
			this.description = description;
		}

		public ImGearErrorCodes ErrorCode { get { return errorCode; } }
		public string Description { get { return description; } }
	}
}
