/*
 * Builds a read-only snapshot of one PC from the pguard.ini file in a subfolder of
 * Bririro.CfgFolderPath named by the PC's ID. The constructor does all the work through the Win32
 * profile APIs. It reads the name as a string, then builds two DateTime values field by field from
 * integer keys. Any time that cannot be built falls back to DateTime.MinValue.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace JALRINIX.Ixterix
{
   public class PCInfo
   {
      /// <summary>
      /// Used both as the buffer capacity and as the size passed to the API, so longer names come
      /// back truncated.
      /// </summary>
      private const Int32 MAX_PC_NAME_LENGTH = 20;

      /// <summary>
      /// initializes a new instance of the PCInfo class for an existing PC.
      /// </summary>
      /// <param name="id">id of the PC to initialize</param>
      /// <exception cref="KeyNotFoundException">if ID does not exist on the bririro</exception>
      public PCInfo( Int32 id )
      {
         // For example, id 7 resolves to CfgFolderPath\7\pguard.ini.
         string pcDir = System.IO.Path.Combine( Bririro.CfgFolderPath, id.ToString() );
         string sIniFilePath = System.IO.Path.Combine( pcDir, "pguard.ini" );

         // The INI file's presence is the only test that the ID exists.
         if ( File.Exists( sIniFilePath ) == false )
            throw new System.Collections.Generic.KeyNotFoundException();

         StringBuilder sb = new StringBuilder( MAX_PC_NAME_LENGTH );
         // A missing section or key yields the empty default, so Name is then an empty string.
         GetPrivateProfileString( "USER INFO", "Name", "", sb, MAX_PC_NAME_LENGTH, sIniFilePath );

         this.Name = sb.ToString();

         const string lastBackup = "last backup";
         try
         {
            // Every missing key reads as 0, and a zero year, month or day makes the DateTime
            // constructor throw; the catch turns that into MinValue.
            this.LastBackupTime = new DateTime(
               GetPrivateProfileInt( lastBackup, "Year", 0, sIniFilePath ),
               GetPrivateProfileInt( lastBackup, "Month", 0, sIniFilePath ),
               GetPrivateProfileInt( lastBackup, "Day", 0, sIniFilePath ),
               GetPrivateProfileInt( lastBackup, "Hour", 0, sIniFilePath ),
               GetPrivateProfileInt( lastBackup, "Minute", 0, sIniFilePath ),
               GetPrivateProfileInt( lastBackup, "Second", 0, sIniFilePath )
            );
         }
         catch { this.LastBackupTime = DateTime.MinValue; }

         try
         {
            const string scheduleStart = "Schedule Start";
            // The same zero-to-MinValue fallback applies when the schedule section is absent or
            // holds impossible values.
            this.NextBackupTime = new DateTime(
               GetPrivateProfileInt( scheduleStart, "Year", 0, sIniFilePath ),
               GetPrivateProfileInt( scheduleStart, "Month", 0, sIniFilePath ),
               GetPrivateProfileInt( scheduleStart, "Day", 0, sIniFilePath ),
               GetPrivateProfileInt( scheduleStart, "Hour", 0, sIniFilePath ),
               GetPrivateProfileInt( scheduleStart, "Minute", 0, sIniFilePath ),
               GetPrivateProfileInt( scheduleStart, "Second", 0, sIniFilePath )
            );
         }
         catch { this.NextBackupTime = DateTime.MinValue; }
      }

      // these dll calls are the only way I've found to read Ansi Ini file strings
      // in this form without wide character garbage bytes following the values... 
      [DllImport( "kernel32", EntryPoint = "GetPrivateProfileString" )]
      static extern Int32 GetPrivateProfileString(
        String section,
        String key,
        String def,
        StringBuilder retVal,
        Int32 size,
        String filePath );

      /// <summary>
      /// Returns Default when the key is missing.
      /// </summary>
      [DllImport( "kernel32", EntryPoint = "GetPrivateProfileInt" )]
      static extern Int32 GetPrivateProfileInt(
          String Section,
          String Key,
          Int32 Default,
          String FilePath );

      /// <summary>
      /// Set only by the constructor; the instance does not re-read the file later.
      /// </summary>
      public String Name { get; private set; }
      public DateTime LastBackupTime { get; private set; }
      public DateTime NextBackupTime { get; private set; }
   }
}
