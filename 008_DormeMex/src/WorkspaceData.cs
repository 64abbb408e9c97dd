/*
 * Serializable container for one workspace file, holding a GUI byte block and a portfolio-manager
 * byte block. It writes a version entry along with both blocks. When read back, the presence of
 * that entry decides whether the GUI block is read too. It implements ISerializable, so the key
 * names in GetObjectData and in the readers must match.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using PMAdapterInterface.portfolio;
using DormeMex.Strings;
using PortfolioCommon;
using PMAdapterInterface.environment;

namespace DormeMex
{
    [Serializable]
    class WorkspaceData : ISerializable
    {
        private byte[] gui;
        private byte[] portfolioManager;
        /// <summary>
        /// Static, so every instance writes the same value, 2.
        /// </summary>
        private static int version = 2;

        public byte[] Gui
        {
            get
            {
                return gui;
            }
        }

        public byte[] PortfolioManager
        {
            get
            {
                return portfolioManager;
            }
        }

        /// <summary>
        /// Ignores info and returns the class value, 2.
        /// </summary>
        public static int GetVersion(SerializationInfo info)
        {
            return version;
        }

        public WorkspaceData()
        {

        }

        public WorkspaceData(byte[] _gui, byte[] _portfolioManager)
        {
            gui = _gui;
            portfolioManager = _portfolioManager;
        }

        /// <summary>
        /// Data with no "version" entry is loaded by V1 only, because V2 also reads "gui".
        /// </summary>
        protected WorkspaceData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Only the presence of the entry matters and its value is discarded; a missing
                // entry makes GetInt32 throw SerializationException.
                info.GetInt32("version");
            }
            catch (SerializationException)
            {
                WorkspaceData_V1(info, context);
                return;
            }

            WorkspaceData_V2(info, context);
        }

        protected void WorkspaceData_V2(SerializationInfo info, StreamingContext context)
        {
            gui = (Byte[])info.GetValue("gui", typeof(Byte[]));

            // The versioned layout is the unversioned one plus gui, so both share the
            // portfolioManager read.
            WorkspaceData_V1(info, context);
        }


        protected void WorkspaceData_V1(SerializationInfo info, StreamingContext context)
        {
            portfolioManager = (Byte[])info.GetValue("portfolioManager", typeof(Byte[]));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must stay identical to the ones the constructor reads, or saved
            // files stop loading.
            info.AddValue("version", version);
            info.AddValue("gui", Gui);
            info.AddValue("portfolioManager", PortfolioManager);
        }
    }
}
