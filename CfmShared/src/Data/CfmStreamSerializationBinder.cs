namespace CfmShared.Data
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Lets the binary formatter build only the types that stream files and buffers hold: this
	/// library's and the analyzer wrapper's own types, the framework's primitive and time types,
	/// bitmaps, and arrays and generic collections of these. Any other type named in the bytes is
	/// refused before it is built.
	/// </summary>
	internal sealed class CfmStreamSerializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException(string.Format("The type {0} isn't allowed in stream data.", typeName));
			}

			return type;
		}

		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				return IsAllowed(type.GetElementType());
			}

			if (type.IsGenericType)
			{
				Type definition = type.GetGenericTypeDefinition();
				bool collection = definition.Assembly == typeof(object).Assembly && definition.Namespace == "System.Collections.Generic";
				return (collection || definition == typeof(Nullable<>)) && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
			}

			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
				type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) ||
				type == typeof(System.Drawing.Bitmap) ||
				type.Assembly == typeof(CfmStream).Assembly || type.Assembly == typeof(RENTAVIA.CFM.Analyzers.EVENT_TYPE).Assembly;
		}
	}
}
