using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace MbusOpcServerInterface
{
  public static class AssemblyInfo
  {
    /// <summary>
    /// Gibt den Titel der Assembly zurück.
    /// Der Name wird aus den Attributen der zugrunde liegenden Assembly gelesen.
    /// </summary>
    public static string Title
    {
      get
      {
        string tag = string.Empty;
        if (ExecutingAssembly != null)
        {
          object[] moduleCustomAttributes;

          moduleCustomAttributes = ExecutingAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
          if (moduleCustomAttributes != null && moduleCustomAttributes.Length > 0)
            tag = ((AssemblyTitleAttribute)moduleCustomAttributes[0]).Title;
        }
        return tag;
      }
    }

    public static string Description
    {
      get
      {
        string tag = string.Empty;
        if (ExecutingAssembly != null)
        {
          object[] moduleCustomAttributes;

          moduleCustomAttributes =
            ExecutingAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
          if (moduleCustomAttributes != null && moduleCustomAttributes.Length > 0)
            tag = ((AssemblyDescriptionAttribute)moduleCustomAttributes[0]).Description;
        }
        return tag;
      }
    }

    /// <summary>
    /// Gibt die entsprechende Komponente des Herstellers zurück.
    /// Der Name wird aus den Attributen der zugrunde liegenden Assembly gelesen.
    /// </summary>
    public static string Company
    {
      get
      {
        string tag = string.Empty;
        if (ExecutingAssembly != null)
        {
          object[] moduleCustomAttributes;

          moduleCustomAttributes = ExecutingAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
          if (moduleCustomAttributes != null && moduleCustomAttributes.Length > 0)
            tag = ((AssemblyCompanyAttribute)moduleCustomAttributes[0]).Company;
        }
        return tag;
      }
    }

    /// <summary>
    /// Gibt die entsprechende Komponente des Produktnamens zurück.
    /// Der Name wird aus den Attributen der zugrunde liegenden Assembly gelesen.
    /// </summary>
    public static string Product
    {
      get
      {
        string tag = string.Empty;
        if (ExecutingAssembly != null)
        {
          object[] moduleCustomAttributes;

          moduleCustomAttributes = ExecutingAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
          if (moduleCustomAttributes != null && moduleCustomAttributes.Length > 0)
            tag = ((AssemblyProductAttribute)moduleCustomAttributes[0]).Product;
        }
        return tag;
      }
    }

    /// <summary>
    /// Gibt die entsprechende Komponente des Produktcopyright-Strings zurück.
    /// Der String wird aus den Attributen der zugrunde liegenden Assembly gelesen.
    /// </summary>
    public static string Copyright
    {
      get
      {
        string tag = string.Empty;
        if (ExecutingAssembly != null)
        {
          object[] moduleCustomAttributes;

          moduleCustomAttributes = ExecutingAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
          if (moduleCustomAttributes != null && moduleCustomAttributes.Length > 0)
            tag = ((AssemblyCopyrightAttribute)moduleCustomAttributes[0]).Copyright;
        }
        return tag;
      }
    }

    /// <summary>
    /// Gibt die entsprechende Komponente des Produkttrademark-Strings zurück.
    /// Der String wird aus den Attributen der zugrunde liegenden Assembly gelesen.
    /// </summary>
    public static string Trademark
    {
      get
      {
        string tag = string.Empty;
        if (ExecutingAssembly != null)
        {
          object[] moduleCustomAttributes;

          moduleCustomAttributes = ExecutingAssembly.GetCustomAttributes(typeof(AssemblyTrademarkAttribute), false);
          if (moduleCustomAttributes != null && moduleCustomAttributes.Length > 0)
            tag = ((AssemblyTrademarkAttribute)moduleCustomAttributes[0]).Trademark;
        }
        return tag;
      }
    }

    /// <summary>
    /// Gibt die entsprechende Komponente der Versionsstring-Repräsentation des Assemblyversions-Attribut zurück.
    /// </summary>
    public static string AssemblyVersion
    {
      get { return ExecutingAssembly.GetName().Version.ToString(); }
    }

    /// <summary>
    /// Gibt die Hauptversion der Baugruppe zurück.
    /// </summary>
    public static Int32 MajorVersion
    {
      get { return ExecutingAssembly.GetName().Version.Major;  }
    }

    /// <summary>
    /// Gibt die Nebenversion der Baugruppe zurück.
    /// </summary>
    public static Int32 MinorVersion
    {
      get { return ExecutingAssembly.GetName().Version.Minor; }
    }

    /// <summary>
    /// Gibt die entsprechende Komponente der Datei-Versionsstring-Repräsentation des Versions-Attribut zurück.
    /// </summary>
    public static string FileVersion
    {
      get { return (FileVersionInfo.GetVersionInfo(ExecutingAssembly.Location)).FileVersion; }
    }

     /// <summary>
    /// Gibt den GUID der Assembly zurück
    /// </summary>
    public static string Guid
    {
        get
        {
            string tag = string.Empty;
            if (ExecutingAssembly != null)
            {
                object[] moduleCustomAttributes;

                moduleCustomAttributes = ExecutingAssembly.GetCustomAttributes(typeof(GuidAttribute), false);
                if (moduleCustomAttributes != null && moduleCustomAttributes.Length > 0)
                    tag = ((GuidAttribute)moduleCustomAttributes[0]).Value;
            }
            return tag;
        }
    }

    /// <summary>
    /// Gibt den ursprünglichen Dateinamen zurück.
    /// </summary>
    public static string FileName
    {
        get
        {
            return FileVersionInfo.GetVersionInfo(ExecutingAssembly.Location).OriginalFilename;
        }
    }

	/// <summary>
    /// Gibt den Pfad zur Datei der Assembly zurück.
	/// </summary>
    public static string FilePath
    {
        get
        {
            return FileVersionInfo.GetVersionInfo(ExecutingAssembly.Location).FileName;
        }
    }

    /// <summary>
    /// Returns the product version of the file.
    /// </summary>
    /// <returns>Returns the Full Version.</returns>
    public static string InformationalVersion
    {
        get
        {
            return FileVersionInfo.GetVersionInfo(ExecutingAssembly.Location).ProductVersion;
        }
    }

    static Assembly ExecutingAssembly
    {
        get { return Assembly.GetExecutingAssembly(); }
    }
  }
}
