using System;
using System.Reflection;
using System.Runtime.Serialization;

// Lets a save written by another build of the game load: the game's types are taken from this build.
public sealed class VersionDeserializationBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		return Type.GetType(typeName + ", " + Assembly.GetExecutingAssembly().FullName);
	}
}
