using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using DormeMex.views;

namespace DormeMex.Persist {
	/// <summary>
	/// Contains the GUI data, that are stored in this class during serialization.
	/// </summary>
	[Serializable]
	public class PortfolioGUISettingsData : ISerializable {
		public Rectangle mainFormRect;
		public FormWindowState windowState;
		public byte[] dockLayout;
		public int gridControlWidth;

		//Assign new variables bottom of the class!
		public int thisClassVersion = 3;
		public int newValue = 22;
		public int newestValue = 23;

		/// <summary>
		/// Constructor
		/// </summary>
		public PortfolioGUISettingsData() { }

		#region Serializable implementation
		/// <summary>
		/// Specific constructor is required by GetObjectData
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected PortfolioGUISettingsData(SerializationInfo info, StreamingContext context) {
			// Reading is layered: V1 reads the base fields, V2 adds newValue, and this constructor
			// adds newestValue. For example, data stored at version 2 keeps its newValue and gets
			// newestValue 34, while version 1 data gets 33 and 34.
			int thisClassVersion_tmp = info.GetInt32("thisClassVersion");

			PortfolioGUISettingsData_V2(info, context);

			// Field initializers run in this constructor too, so this.thisClassVersion here is the
			// current value 3, not the stored one.
			if (this.thisClassVersion <= thisClassVersion_tmp)
				this.newestValue = info.GetInt32("newestValue");
			else
				this.newestValue = 34;
		}

		private void PortfolioGUISettingsData_V2(SerializationInfo info, StreamingContext context) {
			int thisClassVersion_tmp = info.GetInt32("thisClassVersion");

			PortfolioGUISettingsData_V1(info, context);

			if (2 <= thisClassVersion_tmp)
				this.newValue = info.GetInt32("newValue");
			else
				this.newValue = 33;
		}

		private void PortfolioGUISettingsData_V1(SerializationInfo info, StreamingContext context) {
			info.GetInt32("thisClassVersion");
			this.mainFormRect = (Rectangle)info.GetValue("mainFormRect", typeof(Rectangle));
			this.windowState = (FormWindowState)info.GetValue("windowState", typeof(FormWindowState));
			this.dockLayout = (byte[])info.GetValue("dockLayout", typeof(byte[]));
			this.gridControlWidth = info.GetInt32("gridControlWidth");
		}

		/// <summary>
		/// Implements ISerializable
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("thisClassVersion", thisClassVersion);
			info.AddValue("mainFormRect", this.mainFormRect);
			info.AddValue("windowState", this.windowState);
			info.AddValue("dockLayout", this.dockLayout);
			info.AddValue("gridControlWidth", this.gridControlWidth);
			info.AddValue("newValue", this.newValue);
			info.AddValue("newestValue", this.newestValue);
		}
		#endregion
	} // class PortfolioGUISettingsData

	/// <summary>
	/// Holds the persistent GUI properties of the application.
	/// </summary>
	[SettingsProviderAttribute("DormeMex.Persist.RegistrySettingsProvider, AlviZo")]
	public class PortfolioGUISettings: ApplicationSettingsBase {
		///<summary>
		/// Serialize to base64 string
		///</summary>
		///<param name="_data"></param>
		///<returns></returns>
		public static string ToBase64String(object _data) {
			// XmlSerializer ignores ISerializable and the versioned constructor. It writes public
			// fields and properties and rebuilds through the parameterless constructor.
			var serializer = new XmlSerializer(_data.GetType());
			var mem_stream = new MemoryStream();
			serializer.Serialize(mem_stream, _data);
			return Convert.ToBase64String(mem_stream.ToArray());
		}

		///<summary>
		/// Deserialize from base64 string
		///</summary>
		///<param name="_data"></param>
		///<returns></returns>
		public static object FromBase64String(string _data) {
			// Invalid base64 throws FormatException. The payload is always read as
			// PortfolioGUISettingsData, whatever type ToBase64String was given.
			byte[] bytes = Convert.FromBase64String(_data);
			var mem_stream = new MemoryStream(bytes);
			var serializer = new XmlSerializer(typeof(PortfolioGUISettingsData));
			// With DTDs prohibited and no resolver, a document that contains a DTD makes reading
			// throw instead of resolving external content.
			var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (var reader = XmlReader.Create(mem_stream, readerSettings))
				return serializer.Deserialize(reader);
		}

		/// <summary>
		/// Persistent GUI settings 
		/// </summary>
		[UserScopedSettingAttribute()]
		public string GUISettings {
			get { return ((string)(this["GUISettings"])); }
			set { this["GUISettings"] = value; }
		}
	} // class PortfolioGUISettings
}
