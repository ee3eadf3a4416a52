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

	/// <summary>The registry of the XML component classes: a class info per component type.</summary>
	public static class ComponentRegistry
	{
		/// <summary>
		/// What the registry knows of a component class: its type and how to make one (the glue's class info
		/// sbx200t.lj: GetComponentType/CreateComponent/RegisterClass/UnregisterClass are its ce/cf/cg/ch).
		/// </summary>
		public abstract class ClassInfo : sbx200t.lj
		{
			public abstract Type GetComponentType();
			public abstract Object CreateComponent(Object owner, Object context);
			public abstract void RegisterClass();
			public abstract void UnregisterClass();

			public override Type ce() { return GetComponentType(); }
			public override object cf(object A_0, object A_1) { return CreateComponent(A_0, A_1); }
			public override void cg() { RegisterClass(); }
			public override void ch() { UnregisterClass(); }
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
	/// Base of the XML components: the glue's component core (sbx200t: owner and context, internal hooks to an
	/// owner that intercepts them, configuration settings by name). DoInternalEvent, Get/SetConfigProperty,
	/// GetClassInfo and Destroy are its a(int, string, object), cb/cc, cd and cj.
	/// </summary>
	public class SBXMLBase : sbx200t
	{
		/// <summary>The class info of a component; also converts setting values to and from their text form.</summary>
		public abstract class ComponentClassInfo : ComponentRegistry.ClassInfo
		{
			public string FormatString(string value)
			{
				return a(value ?? "");
			}

			public string FormatBool(bool value)
			{
				return a(value);
			}

			public string ParseString(string value)
			{
				return sbx200t.a((sbx200t.lj)this, value ?? "");
			}

			/// <summary>"true"/"false" (also "yes"/"no", "1"/"0"); other text keeps the given default.</summary>
			public bool ParseBool(string value, bool defaultValue)
			{
				return a(value, defaultValue);
			}
		}

		public SBXMLBase(Object owner, Object context) : base(owner, context)
		{
		}

		/// <summary>Hands an internal hook (e.g. "XMLDecryptor.BeforeOpenDocument.XMLDocument") to the owner.</summary>
		protected void DoInternalEvent(int kind, string name, Object obj)
		{
			a(kind, name, obj);
		}

		protected virtual string GetConfigProperty(string name)
		{
			return base.cb(name);
		}

		protected virtual void SetConfigProperty(string name, string value)
		{
			base.cc(name, value);
		}

		protected override string cb(string A_0)
		{
			return GetConfigProperty(A_0);
		}

		protected override void cc(string A_0, string A_1)
		{
			SetConfigProperty(A_0, A_1);
		}

		public virtual ComponentRegistry.ClassInfo GetClassInfo()
		{
			return null;
		}

		public override sbx200t.lj cd()
		{
			sbx200t.lj info = GetClassInfo();
			return info != null ? info : base.cd();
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
