namespace ImageGear.Windows.Forms
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.Reflection;
	using System.IO;
	using ImageGear.Core;

	//This class holds all the functions that will use win32 calls to store and retrieve persistent info
	internal class IGSpotColorProfiler
	{
		/// <summary>
		/// Replaces exactly three characters after the last dot with "ini". For example,
		/// C:\app\Samples.dll becomes C:\app\Samples.ini.
		/// </summary>
		public static string GetINIFileName()
		{
			string strINIFileName = Assembly.GetExecutingAssembly().Location;
			int iLastDot = strINIFileName.LastIndexOf(".");
			strINIFileName = strINIFileName.Remove(iLastDot + 1, 3) + "ini";
			return strINIFileName;
		}

		public static bool IgnoreUnknownSpotColors()
		{
			string strINIFileName = GetINIFileName();
			// Any value above 0 means ignore. A missing key or file reads as 0.
			return (IGSpotColorProfiler.Win32.GetPrivateProfileInt("Color Book Files", "Ignore Unknown Spot Colors", 0, strINIFileName) > 0);
		}
		
		public static String[] ReadColorBooks()
		{
			//get an ini file name of the executing dll
			//***make sure that the ini file has the same name as the dll

			//note if c:\path\filename.ext, then ini is c:\path\filename.ini
			
			string strINIFileName = GetINIFileName();

			//if INI file is there and is set to remeber state then store in arrays
			int nFilesCount = 0;
			if(File.Exists(strINIFileName))
			{
				// Without the file, Count stays 0 and an empty array is returned.
				nFilesCount = IGSpotColorProfiler.Win32.GetPrivateProfileInt("Color Book Files", "Count", 0, strINIFileName);
			}

			string[] colorBookFilename = new string[nFilesCount];

			for(int i = 0; i < nFilesCount; i++)
			{
				// The native call writes into this 255-character buffer. Keys run from File0 to File{Count-1}.
				System.Text.StringBuilder buffer = new System.Text.StringBuilder(255);
				IGSpotColorProfiler.Win32.GetPrivateProfileString("Color Book Files", "File"+i.ToString(), "", buffer, 255, strINIFileName);
				colorBookFilename[i] = buffer.ToString();
			}
			return colorBookFilename;
		}

        //This function resets and sets color books file names and state
		public static void SaveColorBooks(bool bRememberSettings)
		{
			//get an ini file name of the executing dll
			//***make sure that the ini file has the same name as the dll

			//note if c:\path\filename.ext, then ini is c:\path\filename.ini
			
			string strINIFileName = GetINIFileName();

			//get ignore value
			int nIgnoreValue = IGSpotColorProfiler.Win32.GetPrivateProfileInt("Color Book Files", "Ignore Unknown Spot Colors", 0, strINIFileName);
					
			//remove our section of the INI file (it also holds other settings, e.g. [ColorProfiles])
			IGSpotColorProfiler.Win32.WritePrivateProfileString("Color Book Files", null, null, strINIFileName);

			//if remember setting is set then store us and books in memory 
			if (bRememberSettings)
			{
                //store ignore value
                IGSpotColorProfiler.Win32.WritePrivateProfileString("Color Book Files", "Ignore Unknown Spot Colors", nIgnoreValue.ToString(), strINIFileName);

				//save all the filenames to ini file as Count=# books File1=File1FullPath etc.
				//get all books in memory and save filenames
				ImGearColorBook[] imcbAllBooks = ImGearColorBooks.GetAllBooks();
				
				// The ignore value was read before the section was removed, so it survives the
				// rewrite. When settings are not remembered, it is lost along with the section. Count
				// followed by File0..File{Count-1} is the layout ReadColorBooks expects.
				IGSpotColorProfiler.Win32.WritePrivateProfileString("Color Book Files", "Count", imcbAllBooks.Length.ToString(), strINIFileName);

				//store all the books in INI file
				for(int iBookCount = 0; iBookCount < imcbAllBooks.Length; iBookCount++)
					IGSpotColorProfiler.Win32.WritePrivateProfileString("Color Book Files", "File" + iBookCount.ToString(), imcbAllBooks[iBookCount].FileName, strINIFileName);
			}
		}

		public static void SaveIgnoreState(bool bIgnoreUnknownSpotColors)
		{
			string strINIFileName = GetINIFileName();
			// Stored as 1 or 0, which matches the "> 0" test in IgnoreUnknownSpotColors.
			int nValue = (bIgnoreUnknownSpotColors)?1:0;
			IGSpotColorProfiler.Win32.WritePrivateProfileString("Color Book Files", "Ignore Unknown Spot Colors", nValue.ToString(), strINIFileName);			
		}

		//Dlls necessary for accessing the native win32 calls
		internal class Win32
		{
			/// <summary>
			/// CharSet.Auto selects the wide-character entry points on Windows NT platforms.
			/// </summary>
			[DllImport("Kernel32.dll", EntryPoint="GetPrivateProfileString", CharSet=CharSet.Auto)]
			public static extern int GetPrivateProfileString(string sSection, string sKey, string sDefault, System.Text.StringBuilder sString, int iSize, string sFile);

			[DllImport("Kernel32.dll", EntryPoint="WritePrivateProfileString", CharSet=CharSet.Auto)]
			public static extern bool WritePrivateProfileString(string sSection, string sKey, string sString, string sFile);

			[DllImport("Kernel32.dll", EntryPoint="GetPrivateProfileInt", CharSet=CharSet.Auto)]
			public static extern int GetPrivateProfileInt(string sSection, string sKey, int sDefault, string sFile);
		}
	}
}
