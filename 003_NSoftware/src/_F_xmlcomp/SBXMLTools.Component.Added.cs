using System;
using System.Collections.Generic;

namespace SBXMLTools
{
	[AttributeUsage(AttributeTargets.Class)]
	public class SBJavaClassAttribute : Attribute
	{
		public string Name, ItemName;
		public SBJavaClassAttribute(string Name, string ItemName) { this.Name = Name; this.ItemName = ItemName; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class SBJavaImplementationAttribute : Attribute
	{
		public string Name, Options;
		public int Code;
		public SBJavaImplementationAttribute(string Name, int Code, string Options) { this.Name = Name; this.Code = Code; this.Options = Options; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class SBPropertyTagAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class SBMethodTagAttribute : Attribute
	{
		public string Name;
		public SBMethodTagAttribute(string Name) { this.Name = Name; }
	}

	[AttributeUsage(AttributeTargets.Event)]
	public class SBEventTagAttribute : Attribute
	{
		public string Name;
		public SBEventTagAttribute(string Name) { this.Name = Name; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
	public class SBEnumTypeAttribute : Attribute
	{
		public string Name;
		public SBEnumTypeAttribute(string Name) { this.Name = Name; }
	}

	/// <summary>The decryptor asks its handler for keys; setting the cell to false lets it try again after a wrong key.</summary>
	public delegate void EOnDecryptionInfoNeeded(Object Sender, bool[] CancelDecryption);

	/// <summary>Decrypted external data (EncryptedData of the external type) handed to the handler.</summary>
	public delegate void EOnSaveExternalData(Object Sender, byte[] ExternalData);

	/// <summary>The owner of an XMLDecryptor (its public wrapper) that receives the decryptor's events.</summary>
	public interface IXMLDecryptor
	{
		void FireDecryptionInfoNeeded(bool[] CancelDecryption);
		void FireSaveExternalData(byte[] ExternalData);
	}

	/// <summary>An owner that receives a component's internal hooks (kind, hook name, object).</summary>
	public interface IComponentHookHandler
	{
		void FireInternalEvent(int Kind, string Name, Object Obj);
	}

	/// <summary>The registry of the XML component classes: a class info per component type.</summary>
	public static class ComponentRegistry
	{
		/// <summary>What the registry knows of a component class: its type and how to make one.</summary>
		public abstract class ClassInfo
		{
			public abstract Type GetComponentType();
			public abstract Object CreateComponent(Object owner, Object context);
			public abstract void RegisterClass();
			public abstract void UnregisterClass();
		}

		static readonly object sync = new object();
		static readonly Dictionary<Type, ClassInfo> classes = new Dictionary<Type, ClassInfo>();

		public static void Register(ClassInfo info)
		{
			lock (sync)
				classes[info.GetComponentType()] = info;
		}

		public static void Unregister(ClassInfo info)
		{
			lock (sync)
			{
				ClassInfo known;
				if (classes.TryGetValue(info.GetComponentType(), out known) && known == info)
					classes.Remove(info.GetComponentType());
			}
		}
	}

	/// <summary>
	/// Base of the XML components (owner: the public wrapper; context: what the wrapper passes on): internal hooks
	/// to the owner, the text form of the configuration settings, release through Destroy.
	/// </summary>
	public class SBXMLBase : sbx200s
	{
		protected Object owner;
		protected Object context;

		/// <summary>The class info of a component: also converts setting values to and from their text form.</summary>
		public abstract class ComponentClassInfo : ComponentRegistry.ClassInfo
		{
			public string FormatString(string value)
			{
				return value ?? "";
			}

			public string FormatBool(bool value)
			{
				return sbx200jo.a(value);
			}

			public string ParseString(string value)
			{
				return value ?? "";
			}

			/// <summary>"true"/"false" (also "yes"/"no", "1"/"0"), any case; other text keeps the given default.</summary>
			public bool ParseBool(string value, bool defaultValue)
			{
				string s = sbx200jo.f(sbx200jo.v(value));
				if (s == "true" || s == "yes" || s == "1")
					return true;
				if (s == "false" || s == "no" || s == "0")
					return false;
				return defaultValue;
			}
		}

		public SBXMLBase(Object owner, Object context)
		{
			this.owner = owner;
			this.context = context;
		}

		/// <summary>Hands an internal hook (e.g. "XMLDecryptor.BeforeOpenDocument.XMLDocument") to the owner.</summary>
		protected void DoInternalEvent(int kind, string name, Object obj)
		{
			if (owner is IComponentHookHandler)
				((IComponentHookHandler)owner).FireInternalEvent(kind, name, obj);
		}

		/// <summary>A configuration setting by name, as text; the base class knows none.</summary>
		protected virtual string GetConfigProperty(string name)
		{
			CommonUtils.RaiseError(1048584, "Unsupported configuration setting: " + name);
			return "";
		}

		protected virtual void SetConfigProperty(string name, string value)
		{
			CommonUtils.RaiseError(1048584, "Unsupported configuration setting: " + name);
		}

		public virtual ComponentRegistry.ClassInfo GetClassInfo()
		{
			return null;
		}

		/// <summary>Releases what the component owns.</summary>
		public virtual void Destroy()
		{
			base.cj();
		}

		public override void cj()
		{
			Destroy();
		}
	}
}
