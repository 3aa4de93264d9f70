/*
 * Finds the template folder and lists its subfolders as template groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MbusOpcServerInterface.CSVParser;

namespace MbusOpcServerInterface.Interfaces
{
    public static class FileSystemInterface
    {
        public static string GetTemplatesFolder()
        {
            // Stays empty if reading the setting or the data path throws.
            string templateFolder = "";
            try
            {
                string pathTemplates = Interfaces.RegistrySettings.Instance.PathTemplates;
                if (!String.IsNullOrEmpty(pathTemplates))
                {
                    templateFolder = pathTemplates;
                }
                else
                {
                    // Used when the PathTemplates setting is empty, which is also the case when it
                    // cannot be read.
                    templateFolder = ApplicationModel.ApplicationDataPath + "\\Templates";
                }
            }
            catch(Exception ex)
            {
                // The error is handled here and the caller gets whatever was assigned, possibly an
                // empty string.
                ErrorHandling.HandleException(ex);
            }

            return templateFolder;
        }
         public static IList<DirectoryInfo> GetTemplateGroups()
            {
                List<DirectoryInfo> directories = new List<DirectoryInfo>();
                try
                {
                    // An empty folder path makes DirectoryInfo throw, and the catch below returns
                    // the empty list.
                    DirectoryInfo di = new DirectoryInfo(GetTemplatesFolder());
                    // Only direct subfolders are listed; names other than ".svn" are all kept,
                    // hidden or not.
                    foreach (DirectoryInfo subdir in di.GetDirectories())
                    {
                        // Ignore hidden folders e.g. .svn
                        if(subdir.Name!=".svn")
                            directories.Add(subdir); 
                    }
                }
                catch (Exception)
                {
                }
                // Any failure gives an empty list rather than an exception.
                return directories;
            }
    }
}
