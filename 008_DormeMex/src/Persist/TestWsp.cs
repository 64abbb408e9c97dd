/*
 * Serializable test object that controls its own serialization: GetObjectData writes only the
 * version number, and the protected constructor reads it back under the same key.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Reflection;

namespace DormeMex.Persist
{
	[Serializable]
	public class TestWsp : ISerializable
	{
		public string name;
		public bool releaseSymbols;

		readonly int version = 1;

		public TestWsp()
		{
		}

		/// <summary>
		/// Called by the formatter on deserialization; the key "version" must match the one
		/// GetObjectData writes.
		/// </summary>
		protected TestWsp(SerializationInfo info, StreamingContext context)
		{
			version = info.GetInt32("version");
			Version assemblyVersion = SerializationUtil.GetVersion(info);
			MemberInfo[] members = GetType().FindMembers(
					MemberTypes.Field,
		BindingFlags.DeclaredOnly | BindingFlags.Instance |
					BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
					Type.FilterName,
					"*");
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("version", version);
		}
	}
}
