/*
 * Reads the version from the serialized type's full assembly name, where splitting on commas and
 * equals signs leaves it third.
 */
using System;
using System.Runtime.Serialization;

namespace DormeMex.Persist
{
    public static class SerializationUtil
    {
		public static Version GetVersion(SerializationInfo info)
		{
			string assemblyName = info.AssemblyName;
			char[] delimiters = new char[] { ',', '=' };
			string[] parts = assemblyName.Split(delimiters);
			return new Version(parts[2]);
		}
    }
}
