/*
 * Attribute data: a name, ConfigVar flags, and a default value and description that both start as
 * empty strings.
 */
using System;


namespace Unity.Sample.Core
{
	public class ConfigVarAttribute : Attribute
	{
		public string      Name;
		public ConfigVar.Flags    Flags;
		public string      DefaultValue  = "";
		public string      Description   = "";
	}
}
