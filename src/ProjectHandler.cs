/*
 * Loads, saves and switches the application's main project: an XML settings file that points to a
 * CSV address-space file and, for Modbus projects, a second mapping CSV. Opening runs through
 * LoadProject, where LoadFromXml builds a ProjectModel, it becomes ApplicationModel.MainProject,
 * LoadFromCSV fills ApplicationModel.MainContainer and the ConfigFileWatcher is pointed at the
 * CSV. Saving runs SaveProject or SaveAs, then SaveProjectCore for backups, then Save, which
 * writes the XML, the CSV and the Modbus map in that order. The shared state is the static
 * ApplicationModel (MainProject, MainContainer, IsModified, HasOpenProject) together with the
 * registry settings that name the active configuration.
 */
using MbusOpcServerInterface.CSVParser;
using MbusOpcServerInterface.Helpers;
using MbusOpcServerInterface.Interfaces;
using MbusOpcServerInterface.Model;
using MbusOpcServerInterface.Properties;
using Microsoft.Win32;
using Velnoza.Wpf.Localization;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Schema;

namespace MbusOpcServerInterface
{
    public class ProjectHandler
    {
        /// <summary>
        /// Tracks one CSV file at a time. Loads and saves re-point it, and SaveCsvToPath writes
        /// through its stream while it holds the lock.
        /// </summary>
        private readonly ConfigFileWatcher configFileWatcher;

        /// <summary>
        /// True only when the project's CSV path is non-empty and equals the registry's
        /// configuration file name. This is an exact string comparison, so a path in another form
        /// or casing does not match.
        /// </summary>
        public static bool IsActiveProject(ProjectModel project)
        {
            var activeConfigurationFile = RegistrySettings.Instance.ConfigurationFileName;
            var activeXmlProjectFile = RegistrySettings.Instance.ProjectXmlFilePath;

            return activeConfigurationFile == project.CsvPath && !string.IsNullOrEmpty(project.CsvPath);
        }

        public ProjectHandler(ConfigFileWatcher configFileWatcher)
        {
            this.configFileWatcher = configFileWatcher;
        }

        /// <summary>
        /// Pending changes are offered for saving first, and a cancel there stops before the file
        /// dialog opens. ShowDialog returns a nullable bool, and its Value is false when the user
        /// closes the dialog.
        /// </summary>
        public void OpenProject()
        {
            if (!SaveModifiedProject())
            {
                return;
            }

            var openFileDialog = new OpenFileDialog
            {
                Filter = ResourceLanguageHandler.GetValue(210),
                Title = ResourceLanguageHandler.GetValue(240),
            };

            if (openFileDialog.ShowDialog().Value)
            {
                LoadProject(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Switches to the project named in the registry. If that XML's CSVPATH equals the
        /// registry's configuration file, the XML project is loaded. Otherwise the user can import
        /// the CSV into a fresh project that has no XML.
        /// </summary>
        public void GetActiveProject()
        {
            if (!ConfirmCloseCurrentProject())
            {
                return;
            }

            if (!SaveModifiedProject())
            {
                return;
            }

            if (!GetActiveProjectFromRegistry(out var activeConfigurationFile, out var activeXmlProjectFile))
            {
                return;
            }

            // ValidateCsv returns false both for an unreadable XML file and for a CSVPATH that
            // differs, so both cases fall through to the import offer.
            if (ValidateCsv(activeXmlProjectFile, activeConfigurationFile))
            {
                if (!LoadProject(activeXmlProjectFile))
                {
                    return;
                }

                // The active-project path is only set once the load has succeeded.
                MainWindow.Instance.ViewModel.PathActiveProject = activeXmlProjectFile;
                Dialogs.ShowInformation(ResourceLanguageHandler.GetValue(461));
                return;
            }

            // The file is checked again because it may have disappeared after
            // GetActiveProjectFromRegistry checked it.
            if (File.Exists(activeConfigurationFile) &&
                MessageBoxResult.Yes ==
                MessageBox.Show(ResourceLanguageHandler.GetValue(422), ResourceLanguageHandler.GetValue(423),
                    MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                    // MainProject is assigned before the import because LoadFromCSV writes the
                    // path back to ApplicationModel.MainProject rather than to the model passed
                    // in. ImportCsvFile also sets IsModified, so this project counts as unsaved.
                    var emptyProjectModel = NewEmptyProject(ProjectType.Unspecified);
                    ApplicationModel.MainProject = emptyProjectModel;
                    ImportCsvFile(activeConfigurationFile, emptyProjectModel);
                
                configFileWatcher.WatchFile(activeConfigurationFile);

                emptyProjectModel.NotifyObservers(ApplicationModel.Actions.STOP_MONITOR);
                emptyProjectModel.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
            }
        }

        /// <summary>
        /// Returns false when the XML cannot be read, and MainProject is then unchanged. It also
        /// returns false when the main CSV fails, but by then MainProject has already been
        /// replaced, HasOpenProject is true and the views have been refreshed.
        /// </summary>
        private bool LoadProject(string fileName)
        {
            var newProjectModel = LoadFromXml(fileName);
            if (newProjectModel == null)
            {
                return false;
            }

            // Must come before LoadFromCSV, because LoadFromCsvCore reads MainProject.ProjectPath
            // to look for a moved CSV.
            ApplicationModel.MainProject = newProjectModel;
            ApplicationModel.HasOpenProject = true;

            var csvPath = ApplicationModel.MainProject.CsvPath;
            if (!LoadFromCSV(csvPath))
            {
                ApplicationModel.MainProject.NotifyObservers(ApplicationModel.Actions.STOP_MONITOR);
                ApplicationModel.MainProject.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
                return false;
            }

            // Read again because LoadFromCsvCore may have redirected the path to a copy next to
            // the project XML.
            csvPath = ApplicationModel.MainProject.CsvPath;
            configFileWatcher.WatchFile(csvPath);

            // The Modbus map is parsed into the same container after the main CSV. LoadFromCSV
            // clears the container and LoadFromModBusCSV does not, so reversing the order would
            // lose the map. The result of this call is ignored.
            if (newProjectModel.IsModBus)
            {
                LoadFromModBusCSV();
            }

            ApplicationModel.MainProject.NotifyObservers(ApplicationModel.Actions.STOP_MONITOR);
            ApplicationModel.MainProject.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
            MainWindow.Instance.ViewModel.PathWorkingProject = fileName;
            MainWindow.Instance.ViewModel.StatusBarMessage =
                ResourceLanguageHandler.GetValue(1532) + fileName;
            return true;
        }

        /// <summary>
        ///     Luo uusi projektimalli ja luetaan asetukset xml tiedostosta
        /// </summary>
        private ProjectModel LoadFromXml(string path)
        {
            try
            {
                // NewEmptyProject runs before the XML is read, so the container and undo history
                // are cleared even when this load fails.
                var newProject = NewEmptyProject(ProjectType.Unspecified);
                var xDocument = XDocument.Load(path);
                // XDocument.Elements() yields only the root element. A root with another name
                // makes Single throw, which the outer catch turns into the error dialog.
                var element = xDocument.Elements().Where(t => t.Name == "Project");
                // This query is lazy and is only evaluated by First() when CsvPath is assigned. A
                // missing CSVPATH throws there and is caught by the outer catch.
                var csvPath = element.Select(t => t.Attribute("CSVPATH").Value);
                newProject.Created = xDocument.Elements().Where(t => t.Name == "Project").Select(t => t.Attribute("CREATED").Value).Single();
                newProject.Modified = xDocument.Elements().Where(t => t.Name == "Project").Select(t => t.Attribute("MODIFIED").Value).Single();
                newProject.ModbusPath = xDocument.Elements().Where(t => t.Name == "Project").Select(t => t.Attribute("MODBUSPATH").Value).Single();
                var onebased = xDocument.Elements().Where(t => t.Name == "Project").Select(t => t.Attribute("ONEBASED").Value).Single();
                var modbus = xDocument.Elements().Where(t => t.Name == "Project").Select(t => t.Attribute("MODBUS").Value).Single();

                // VERSION is optional. A missing attribute throws NullReferenceException, which is
                // swallowed, and Version keeps its default.
                try
                {
                    newProject.Version =
                        xDocument.Elements().Where(t => t.Name == "Project").Select(t => t.Attribute("VERSION").Value)
                            .Single();
                }
                catch { }

                // PROJECTTYPE is optional too. A missing or non-numeric value, or a number outside
                // 0 to 3, leaves the type Unspecified.
                try
                {
                    if (int.TryParse(xDocument.Elements().Where(t => t.Name == "Project").Select(t => t.Attribute("PROJECTTYPE").Value).Single(), out var projectType))
                    {
                        switch (projectType)
                        {
                            // Type 0 is decided by the MODBUS flag: MODBUS="1" gives Modbus and
                            // anything else gives MbusOPC.
                            case 0:
                                {
                                    if (int.Parse(modbus) == 1)
                                    {
                                        newProject.ProjectType = ProjectType.Modbus;
                                    }
                                    else
                                    {
                                        newProject.ProjectType = ProjectType.MbusOPC;
                                    }
                                }
                                break;
                            case 1:
                                newProject.ProjectType = ProjectType.MbusOPC;
                                break;
                            case 2:
                                newProject.ProjectType = ProjectType.Modbus;
                                newProject.IsModBus = true;
                                break;
                            case 3:
                                newProject.ProjectType = ProjectType.MbusAscii;
                                break;
                        }
                    }
                }
                catch { }

                // IsModBus is always overwritten from the MODBUS attribute, which replaces the
                // value set for type 2. A non-numeric flag makes int.Parse throw into the outer
                // catch.
                newProject.IsModBus = int.Parse(modbus) == 1;
                newProject.OneBased = int.Parse(onebased) == 1;
                newProject.CsvPath = csvPath.First();
                // For example, C:\p\Plant.xml gives the name "Plant", so the name is never stored
                // in the XML itself.
                newProject.Name = Path.GetFileNameWithoutExtension(path);
                newProject.ProjectPath = path;

                return newProject;
            }
            catch
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(333));
                return null;
            }
        }

        /// <summary>
        ///     Save project to xml file
        /// </summary>
        public void SaveProject(ProjectModel project)
        {
            // With no open project, the user must choose a file through SaveAs.
            if (!ApplicationModel.HasOpenProject)
            {
                SaveAs(project);
            }
            else
            {
                if (IsActiveProject(project) && Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(494),
                    ResourceLanguageHandler.GetValue(460)) != MessageBoxResult.Yes)
                {
                    // saving to the active csv file must be confirmed by the user
                    return;
                }

                if (string.IsNullOrEmpty(project.CsvPath))
                {
                    MessageBox.Show("CsvPath is empty!", "SaveProject", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Stored as text in the current culture's format. LoadFromXml reads it back as a
                // plain string.
                project.Modified = DateTime.Now.ToString();
                SaveProjectCore(project);
            }
        }

        /// <summary>
        ///     Save as. Ask file name and path. Generate csv and csv_Mbus2Modbus paths based on the selections
        /// </summary>
        public void SaveAs(ProjectModel project)
        {
            // Releases the watch on the current CSV. Save starts watching the new CSV path; a
            // cancelled dialog watches the current one again.
            var wasWatching = configFileWatcher.IsWatchingFile(project.CsvPath);
            if (wasWatching)
            {
                configFileWatcher.StopWatching();
            }

            // The dialog starts in the common application data folder. CreateDirectory does
            // nothing if the folder already exists.
            var appDataFolder =
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VelnoZa\\MBus OPC Server";
            Directory.CreateDirectory(appDataFolder);

            var saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = appDataFolder,
                Title = ResourceLanguageHandler.GetValue(250),
                FileName = project.Name,
                Filter = ResourceLanguageHandler.GetValue(210),
                OverwritePrompt = true
            };

            if (saveFileDialog.ShowDialog().Value)
            {
                // Every ".xml" in the chosen name is replaced. For example, C:\data\Plant.xml
                // gives C:\data\Plant.csv, and for Modbus projects C:\data\Plant_Mbus2Modbus.csv.
                project.CsvPath = saveFileDialog.FileName.Replace(".xml", ".csv");

                if (project.IsModBus)
                {
                    project.ModbusPath = saveFileDialog.FileName.Replace(".xml", "_Mbus2Modbus.csv");
                }

                project.ProjectPath = saveFileDialog.FileName;
                // Created is reset on each Save As, while Modified is left as it was.
                project.Created = DateTime.Now.ToString();
                SaveProjectCore(project);

                // The name is updated after the save, and the XML does not store it.
                project.Name = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                ApplicationModel.MainProject.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
            }
            else if (wasWatching)
            {
                configFileWatcher.WatchFile(project.CsvPath);
            }
        }

        /// <summary>
        ///     Save project core. Backup the configuration files and save all
        /// </summary>
        private void SaveProjectCore(ProjectModel project)
        {
            if (project.IsModBus || project.IsMBusAscii)
            {
                // For Modbus and M-Bus ASCII projects, both base names must pass
                // ValidateFilename. Otherwise nothing is saved and IsModified stays as it was.
                if (!(InputValidator.ValidateFilename(Path.GetFileNameWithoutExtension(project.ProjectPath))
                    && InputValidator.ValidateFilename(Path.GetFileNameWithoutExtension(project.CsvPath))
                    ))
                {
                    return;
                }
            }

            try
            {
                // Backups are made before anything is written. If a write then fails, the .bak
                // file holds the previous content.
                BackupConfigFile(project.CsvPath);

                if (project.IsModBus)
                {
                    BackupConfigFile(project.ModbusPath);
                }

                // Save has already shown its own error. IsModified stays true, so
                // SaveModifiedProject reports that the save did not happen.
                if (!Save(project))
                {
                    return;
                }

                MainWindow.Instance.ViewModel.StatusBarMessage = ResourceLanguageHandler.GetValue(1539); //Project is saved

                // After a successful save, the older backup kept as .tmp by BackupConfigFile is no
                // longer needed.
                DeleteTempFileIfConfigExist(project.CsvPath);
                DeleteTempFileIfConfigExist(project.ModbusPath);

                ApplicationModel.IsModified = false;
                ApplicationModel.HasOpenProject = true;
            }
            catch (Exception ex)
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(400) + " " + ex.Message);
            }
        }

        /// <summary>
        ///     Saves xml configuration file
        /// </summary>
        private bool Save(ProjectModel projectModel)
        {
            // A null property value makes the XAttribute constructor throw here, outside the try.
            // The exception then reaches the catch in SaveProjectCore.
            var doc = new XDocument();
            var root = new XElement("Project");
            root.Add(new XAttribute("CSVPATH", projectModel.CsvPath));
            root.Add(new XAttribute("MODIFIED", projectModel.Modified));
            root.Add(new XAttribute("CREATED", projectModel.Created));
            root.Add(new XAttribute("MODBUSPATH", projectModel.ModbusPath));
            root.Add(new XAttribute("MODBUS", projectModel.IsModBus ? "1" : "0"));
            root.Add(new XAttribute("ONEBASED", projectModel.OneBased ? "1" : "0"));
            root.Add(new XAttribute("VERSION", projectModel.Version));
            // Written as a number so that LoadFromXml's switch on values 0 to 3 can read it back.
            root.Add(new XAttribute("PROJECTTYPE", ((int)projectModel.ProjectType).ToString()));
            doc.Add(root);

            try
            {
                // The XML is written first, then the CSV, then the Modbus map. An exception stops
                // the remaining writes, shows the error and returns false.
                doc.Save(projectModel.ProjectPath);
                SaveCsvToPath(projectModel.CsvPath, ApplicationModel.MainContainer);
                SaveModbusCsv(projectModel.ModbusPath);
                // Re-points the watcher, because SaveAs may have changed CsvPath or stopped the
                // watch.
                configFileWatcher.WatchFile(projectModel.CsvPath);
                projectModel.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
                return true;
            }
            catch (Exception ex)
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(400) + " " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Resets global state: it clears the container's contents and the undo history and marks
        /// the application as having no open, unmodified project. It does not assign MainProject,
        /// so callers must do that. MainWindow is added as an observer so that NotifyObservers
        /// calls reach the window.
        /// </summary>
        public static ProjectModel NewEmptyProject(ProjectType projectType)
        {
            //empty project dosen't have to be saved
            ApplicationModel.IsModified = false;
            ApplicationModel.HasOpenProject = false;

            ApplicationModel.MainContainer?.Clear();
            ApplicationModel.ClearUndoObjects();

            var newProject = new ProjectModel
            {
                Name = ResourceLanguageHandler.GetValue(301),
                ProjectType = projectType
            };

            newProject.AddObserver(MainWindow.Instance);
            return newProject;
        }

        /// <summary>
        /// Returns true when the caller may go on, either because nothing was modified, the user
        /// chose No, or the save succeeded.
        /// </summary>
        public bool SaveModifiedProject()
        {
            var mainProject = ApplicationModel.MainProject;

            // No discards the changes and continues. Cancel, or a save that did not happen, stops
            // the caller.
            if (ApplicationModel.IsModified)
            {
                var result = Dialogs.ShowYesNoCancel(ResourceLanguageHandler.GetValue(497),
                    ResourceLanguageHandler.GetValue(460));

                if (result == MessageBoxResult.Yes)
                {
                    SaveProject(mainProject);
                    mainProject.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
                    // SaveProject can stop at its confirmation, at a cancelled Save As dialog, at
                    // filename validation or on an error. Each of these leaves IsModified true, so
                    // false is returned.
                    return !ApplicationModel.IsModified;
                }
                if (result == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the container's contents with the given CSV. On failure it reloads the previous
        /// CSV, and if that also fails it swaps in an empty project.
        /// </summary>
        public void ImportCsvFile(string fileName, ProjectModel projectModel)
        {
            projectModel.NotifyObservers(ApplicationModel.Actions.STOP_MONITOR);

            var oldPath = projectModel.CsvPath;

            projectModel.CsvPath = fileName;

            var success = LoadFromCSV(projectModel.CsvPath);
            if (!success)
            {
                // When the old path is "", nothing is reloaded and the container stays as
                // LoadFromCSV left it, cleared.
                if (oldPath != "")
                {
                    projectModel.CsvPath = oldPath;
                    if (!LoadFromCSV(projectModel.CsvPath))
                    {
                        // The local variable is reassigned so that the flag and view update below
                        // apply to the new empty project.
                        ApplicationModel.MainProject = projectModel = NewEmptyProject(ProjectType.Unspecified);
                    }
                }
            }
            else
            {
                MainWindow.Instance.ViewModel.StatusBarMessage = ResourceLanguageHandler.GetValue(1526) + fileName;
            }

            // Set in every outcome, including a failed import. This overrides the reset done
            // inside NewEmptyProject.
            ApplicationModel.IsModified = true;
            projectModel.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
        }

        /// <summary>
        ///     Load OPC Server and Modbus address space from CSV file.
        /// </summary>
        public bool LoadFromCSV(string csvPath)
        {
            // Cleared first, so a failed load leaves the container empty.
            ApplicationModel.MainContainer.Clear();

            var success = LoadFromCsvCore(ref csvPath, false);

            // Writes back the path LoadFromCsvCore settled on: the original path, a redirected
            // copy, or "" after a missing file.
            ApplicationModel.MainProject.CsvPath = csvPath;
            return success;
        }

        public bool LoadFromModBusCSV()
        {
            // Unlike LoadFromCSV, this does not clear the container. The map is added on top of
            // the loaded main CSV.
            var modbusCsvPath = ApplicationModel.MainProject.ModbusPath;

            var success = LoadFromCsvCore(ref modbusCsvPath, true);
            ApplicationModel.MainProject.ModbusPath = modbusCsvPath;
            return success;
        }

        private bool LoadFromCsvCore(ref string csvPath, bool isModbus)
        {
            if (!string.IsNullOrEmpty(csvPath))
            {
                // A missing file is looked for under the same name in the project XML's folder.
                // For example, a missing D:\old\Plant.csv with the project at C:\proj\Plant.xml
                // leads to an offer of C:\proj\Plant.csv.
                if (!File.Exists(csvPath))
                {
                    var folder = Path.GetDirectoryName(ApplicationModel.MainProject.ProjectPath);
                    var fileName = Path.GetFileName(csvPath);

                    if (File.Exists(Path.Combine(folder, fileName)))
                    {
                        if (Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(328),
                                ResourceLanguageHandler.GetValue(450)) == MessageBoxResult.Yes)
                        {
                            // The redirected path goes back to the caller through the ref
                            // parameter.
                            csvPath = Path.Combine(folder, fileName);
                        }
                        else
                        {
                            Dialogs.ShowError(ResourceLanguageHandler.GetValue(329));
                            // Clearing the path also clears the stored path, because both callers
                            // write it back.
                            csvPath = "";
                            return false;
                        }
                    }
                    else
                    {
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue(329));
                        csvPath = "";
                        return false;
                    }

                }

                if (isModbus)
                {
                    // The parser's outcome is not reported, so a Modbus map counts as loaded once
                    // its file has been found.
                    CSVHandler.ParseModbusCsv(csvPath, ApplicationModel.MainContainer);

                    return true;
                }

                return CSVHandler.LoadToContainer(csvPath, ApplicationModel.MainContainer);
            }

            // A null or empty path shows the error and returns false, and the path is left
            // unchanged.
            Dialogs.ShowError(ResourceLanguageHandler.GetValue(329));

            return false;
        }

        public void SaveCsvToPath(string path, OpcServerContainer opcContainer)
        {
            // A watched path is written through the watcher's own stream, and only while the
            // status is LockedByMe. EndEdit then finishes the edit. In any other status, nothing
            // is written by this call.
            if (configFileWatcher.IsWatchingFile(path))
            {
                if (configFileWatcher.ProjectFileStatus == ProjectFileStatus.LockedByMe)
                {
                    CSVHandler.Save(configFileWatcher.GetFileStream(), opcContainer.Root);
                    configFileWatcher.EndEdit();
                }
            }
            else
            {
                CSVHandler.Save(path, opcContainer.Root);
            }
        }

        public void SaveModbusCsv(string path)
        {
            // An empty path means the project has no Modbus map, so nothing is written.
            if (path != "")
            {
                CSVHandler.SaveToModBus(path, ApplicationModel.MainContainer);
            }
        }
        
        public static void SaveDeviceAsTemplate(DeviceModel device, string path)
        {
            CSVHandler.SaveDeviceAsTemplate(device, path);
        }

        /// <summary>
        /// Keeps two generations. For Plant.csv, an existing Plant.bak is moved to Plant.tmp
        /// (replacing any older Plant.tmp), and then Plant.csv is copied to Plant.bak. The move
        /// frees the name, so File.Copy does not hit an existing target.
        /// </summary>
        private static void BackupConfigFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                var outPath = Path.Combine(Path.GetDirectoryName(fileName),
                                           Path.GetFileNameWithoutExtension(fileName) + ".bak");

                var outPathTemp = Path.Combine(Path.GetDirectoryName(fileName),
                                               Path.GetFileNameWithoutExtension(fileName) + ".tmp");

                if (File.Exists(outPath))
                {
                    if (File.Exists(outPathTemp))
                    {
                        File.Delete(outPathTemp);
                    }

                    File.Move(outPath, outPathTemp);
                }

                File.Copy(fileName, outPath);
            }
        }

        /// <summary>
        /// Removes the .tmp generation only when the configuration file itself exists.
        /// </summary>
        private static void DeleteTempFileIfConfigExist(string fileName)
        {
            if (File.Exists(fileName))
            {
                var outPathTemp = Path.Combine(Path.GetDirectoryName(fileName),
                    Path.GetFileNameWithoutExtension(fileName) + ".tmp");
                if (File.Exists(outPathTemp))
                {
                    File.Delete(outPathTemp);
                }
            }

        }

        /// <summary>
        /// True only when the XML exists, its root is Project and its CSVPATH exactly equals
        /// csvPath. Any load error or missing attribute gives false.
        /// </summary>
        private static bool ValidateCsv(string xmlPath, string csvPath)
        {
            try
            {
                return
                    File.Exists(xmlPath) && XDocument.Load(xmlPath).
                    Elements().
                    Where(t => t.Name == "Project").
                    Select(t => t.Attribute("CSVPATH").Value).
                    Single().
                    Equals(csvPath);
            }
            catch
            {
                return false;
            }
        }

        private static bool ConfirmCloseCurrentProject()
        {
            // The question is asked only when the container has channels, and only an explicit No
            // keeps the current project.
            if (ApplicationModel.MainContainer.Root.Channels.Count != 0 &&
                Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue(496),
                    ResourceLanguageHandler.GetValue(460)) == MessageBoxResult.No)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both checks throw so that they share one error dialog. The out values keep whatever was
        /// read before the failure, and the XML path itself is not checked here.
        /// </summary>
        private static bool GetActiveProjectFromRegistry(out string activeConfigurationFile, out string activeXmlProjectFile)
        {
            // default values
            activeConfigurationFile = "";
            activeXmlProjectFile = "";

            try //GET CONFIG FILE THROUGH REGISTRY KEY VALUE
            {
                activeConfigurationFile = RegistrySettings.Instance.ConfigurationFileName;
                activeXmlProjectFile = RegistrySettings.Instance.ProjectXmlFilePath;

                if (string.IsNullOrEmpty(activeConfigurationFile))
                {
                    throw new Exception(ResourceLanguageHandler.GetValue(327));
                }

                if (!File.Exists(activeConfigurationFile))
                {
                    throw new Exception("Project file not found! (" + activeConfigurationFile + ")");
                }

            }
            catch (Exception ex)
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(400) + " " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
