/*
 * Holds one workspace: its portfolio manager, the file path it was last loaded from or saved to,
 * and the GUI bytes read from a file. Saving verifies the main form, calls SaveData on the
 * data-range and portfolio-settings windows, packs the GUI and portfolio-manager bytes into a
 * WorkspaceData and writes it with BinaryFormatter. Loading first tries that format and otherwise
 * falls back to reading the whole file as raw portfolio-manager bytes. Creation, a successful save
 * and a load each raise the WorkspacePortfolioManager event through the environment.
 */
using System;
using PortfolioCommon;
using DormeMex.Strings;
using PortfolioManagerAdapter;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using DormeMex.Common;

namespace DormeMex
{
    class Workspace : IWorkspace, IDisposable
    {
        /// <summary>
        /// Null or empty until a save or load succeeds; Save and Name treat that as untitled.
        /// </summary>
        string currentPath;
        readonly MainForm mainForm;

        IPortfolioManager portfolioManager;

        /// <summary>
        /// GUI bytes from a versioned file; stays null for a new workspace and for a raw-bytes
        /// file.
        /// </summary>
        byte[] treeNodesStates;

        /// <summary>
        /// New workspace: the portfolio manager is created from the environment alone, no path is
        /// set, and the event is raised.
        /// </summary>
        public Workspace(PortfolioCommon.Environment _environment, MainForm _mainForm)
        {
            mainForm = _mainForm;
            portfolioManager = mainForm.PortfolioManagerSite.Create(_environment);
            mainForm.Environment.EventsGenerators.GetGenerator(EventsID.WorkspacePortfolioManager).Generate(null);
        }

        /// <summary>
        /// Loading constructor; a failure in File.OpenRead or in the raw-bytes fallback propagates
        /// to the caller.
        /// </summary>
        public Workspace(PortfolioCommon.Environment _environment, MainForm _mainForm, string path)
        {
            mainForm = _mainForm;
            LoadImpl(_environment, path);
        }

        public IPortfolioManager PortfolioManager
        {
            get
            {
                return portfolioManager;
            }
        }

        public bool Save()
        {
            // With no path yet, Save becomes Save As, so the user chooses a file.
            if (string.IsNullOrEmpty(currentPath))
            {
                return SaveAs();
            }
            else
            {
                return SaveImpl(currentPath);
            }
        }

        bool SaveImpl(string path)
        {
            try
            {
                // Verification runs before anything is written; a VerifyingException shows its
                // message and the save returns false.
                mainForm.Verify();
            }
            catch(VerifyingException ex)
            {
                ProductPathInfo.MessageBox(ex.Message);
                return false;
            }
            
            mainForm.DataRangeWindow.SaveData();
            mainForm.PortfolioSettingsWindow.SaveData();

            byte[] gui = mainForm.Serialize();
            byte[] pm = mainForm.PortfolioManagerSite.Serialize(portfolioManager);

            DormeMex.WorkspaceData data = new WorkspaceData(gui, pm);

            try
            {
                IFormatter formatter = new BinaryFormatter();
                // Create replaces the file, so a shorter save leaves none of the old bytes at the end.
                using (FileStream stream = File.Create(path))
                {
                    formatter.Serialize(stream, data);
                }

                // The path is recorded only after the write succeeds, so a failed Save As keeps
                // the previous path and Name.
                currentPath = path;
                mainForm.Environment.EventsGenerators.GetGenerator(PMAdapterInterface.environment.EventsID.WorkspacePortfolioManager).Generate(null);
                return true;
            }
            catch (Exception ex)
            {
                // Any write or serialization failure is shown as the resource prefix followed by
                // the exception text, and the save returns false.
                string str = ResourceStr.ErrorWriteWorkspaceFile + ex.Message;
                ProductPathInfo.MessageBox(str);
                return false;
            }
        }

        public bool SaveAs()
        {
            try
            {
                mainForm.Verify();
            }
            catch (VerifyingException ex)
            {
                ProductPathInfo.MessageBox(ex.Message);
                return false;
            }

            // The default extension goes to the dialog, and the suggested file name is Name: the
            // untitled resource string or the current file's base name.
            PortfolioCommon.dialogs.SaveAsEx d = new PortfolioCommon.dialogs.SaveAsEx(".pws");
            d.Filter = ResourceStr.SaveWSPDialogFilter;
            d.FileName = this.Name;

            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = d.FileName;
                // SaveImpl verifies the form again before writing.
                return SaveImpl(path);
            }
            return false;
        }

        private void LoadImpl(PMAdapterInterface.environment.IEnvironment _environment, string path)
        {
            IFormatter formatter = new BinaryFormatter();
            // The binder admits only WorkspaceData and byte[]; any other type throws
            // SerializationException, which the catch below handles like any other failure.
            formatter.Binder = new WorkspaceDataBinder();
            FileStream stream = File.OpenRead(path);
            bool ret = false;
            DormeMex.WorkspaceData data = null;
            try
            {
                data = (DormeMex.WorkspaceData)formatter.Deserialize(stream);
            }
            catch(Exception)
            {
                // Any deserialization failure is treated as a raw-bytes file, and the whole file
                // is handed to the portfolio-manager site.
                LoadImpl_V1(_environment, path);
                // Marks the fallback as done, so the versioned load below is skipped.
                ret = true;
            }
            finally
            {
                stream.Close();
            }

            if (!ret)
            {
                LoadImpl_V2(_environment, path, data);
            }

            // The path and the event are set on both load routes.
            currentPath = path;
            mainForm.Environment.EventsGenerators.GetGenerator(PMAdapterInterface.environment.EventsID.WorkspacePortfolioManager).Generate(null);
        }

        private void LoadImpl_V2(PMAdapterInterface.environment.IEnvironment _environment, string path, DormeMex.WorkspaceData _data)
        {
            // The portfolio manager is rebuilt from its own byte block, and the GUI bytes are kept
            // for TreeNodesStates.
            portfolioManager = mainForm.PortfolioManagerSite.Create(_environment, _data.PortfolioManager);
            treeNodesStates = _data.Gui;
        }

        private void LoadImpl_V1(PMAdapterInterface.environment.IEnvironment _environment, string path)
        {
            byte[] data = File.ReadAllBytes(path);
            portfolioManager = mainForm.PortfolioManagerSite.Create(_environment, data);
        }

        public void Load(string path)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Disposes the portfolio manager this workspace created or loaded.
        /// </summary>
        public void Dispose()
        {
            portfolioManager.Dispose();
        }

        /// <summary>
        /// Example: a path ending in book.pws gives book.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(currentPath))
                {
                    return ResourceStr.Untitled;
                }
                else
                {
                    return Path.GetFileNameWithoutExtension(currentPath);
                }
            }
        }

        public byte[] TreeNodesStates
        {
            get
            {
                return treeNodesStates;
            }
        }

        /// <summary>
        /// Matches on the full type name alone and ignores the assembly name, so a type moved to
        /// another assembly still resolves.
        /// </summary>
        sealed class WorkspaceDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(DormeMex.WorkspaceData).FullName)
                    return typeof(DormeMex.WorkspaceData);
                if (typeName == typeof(byte[]).FullName)
                    return typeof(byte[]);
                throw new SerializationException(typeName);
            }
        }
    }
}
