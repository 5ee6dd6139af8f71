// Stand-in for the ImageGear imaging SDK: format ids, the format interface, control parameters, load and save options.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ImageGear.Formats
{
	/// <summary>Format ids. UNKNOWN and Unknown are two names for 0 ("none").</summary>
	public enum ImGearFormats
	{
		UNKNOWN = 0,
		Unknown = UNKNOWN,
		BMP,
		PNG,
		JPG,
		GIF,
		TIF,
		DNG,
		ICFF,
		CPDF,
		MSXPS,
	}

	public enum ImGearSavingFormats
	{
		UNKNOWN = 0,
		BMP,
		PNG,
		JPG,
		GIF,
		TIF,
		ICFF,
		CPDF,
		MSXPS,
	}

	public enum ImGearSavingModes
	{
		OVERWRITE = 0,
		APPEND,
	}

	public enum ImGearRasterConversionModes
	{
		Never = 0,
		Always,
	}

	public interface IImGearFormat
	{
		ImGearFormats ID { get; }
		string FullName { get; }
		/// <summary>The default extension as a dialog pattern, e.g. "*.png".</summary>
		string DefaultExtension { get; }
		ImGearControlParameterCollection Parameters { get; }
	}

	/// <summary>A named setting of a format filter. An array default is copied, so editing Value's array leaves the default intact.</summary>
	public class ImGearControlParameter
	{
		readonly object defaultValue;

		internal ImGearControlParameter(string name, object defaultValue)
		{
			Name = name;
			this.defaultValue = defaultValue;
			Value = Copy(defaultValue);
		}

		public string Name { get; private set; }
		public object Value { get; set; }

		public object GetDefaultValue()
		{
			return Copy(defaultValue);
		}

		public void SetToDefault()
		{
			Value = Copy(defaultValue);
		}

		static object Copy(object value)
		{
			Array array = value as Array;
			return array != null ? array.Clone() : value;
		}
	}

	public class ImGearControlParameterCollection : IEnumerable
	{
		internal readonly List<ImGearControlParameter> List = new List<ImGearControlParameter>();

		internal ImGearControlParameterCollection() { }

		/// <summary>The parameter with that name, or null.</summary>
		public ImGearControlParameter GetByName(string name)
		{
			foreach (ImGearControlParameter parameter in List)
				if (parameter.Name == name) return parameter;
			return null;
		}

		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
	}

	public class ImGearLoadOptions
	{
		/// <summary>The format to load as; UNKNOWN means detect it.</summary>
		public ImGearFormats Format { get; set; }
		public bool ThumbnailLoading { get; set; }
	}

	public class ImGearSaveOptions
	{
		public ImGearSaveOptions()
		{
			Thumbnail = new ImGearThumbnailOptions();
		}

		public ImGearThumbnailOptions Thumbnail { get; private set; }
		public ImGearRasterConversionModes ConversionMode { get; set; }
	}

	/// <summary>The thumbnail to embed when saving: off, 200x200, compressed, by default.</summary>
	public class ImGearThumbnailOptions
	{
		internal ImGearThumbnailOptions()
		{
			Width = 200;
			Height = 200;
			Compressed = true;
		}

		public bool Enabled { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public bool Compressed { get; set; }
	}
}
