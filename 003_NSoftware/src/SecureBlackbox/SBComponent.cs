using System;

namespace SecureBlackbox
{
	/// <summary>
	/// The readable components' base (SBSFTPServer) on the glue's component base sbx200t: owner and owner data, the
	/// settings read and written by name (sbx200t's cb/cc, so "Name=Value" text through ce() reaches the component's
	/// GetConfigValue/SetConfigValue; an unknown name ends at the base, which knows only "CodePage"), internal events
	/// handed to an owner that takes supercore interceptions, release (Dispose runs Destroy) and the class factory.
	/// </summary>
	public abstract partial class SBComponent : sbx200t
	{
		protected SBComponent(object AOwner, object AOwnerStruct) : base(AOwner, AOwnerStruct)
		{
		}

		/// <summary>Releases what the component owns; overrides call the base last.</summary>
		public virtual void Destroy()
		{
			base.cj();
		}

		public override void cj()
		{
			Destroy();
		}

		/// <summary>The factory of the component's class.</summary>
		public abstract SBComponentRegistry.ClassFactory GetClassFactory();

		public override sbx200t.lj cd()
		{
			return GetClassFactory();
		}

		protected virtual string GetConfigValue(string Name)
		{
			return base.cb(Name);
		}

		protected virtual void SetConfigValue(string Name, string Value)
		{
			base.cc(Name, Value);
		}

		protected override string cb(string A_0)
		{
			return GetConfigValue(A_0);
		}

		protected override void cc(string A_0, string A_1)
		{
			SetConfigValue(A_0, A_1);
		}

		/// <summary>Hands an internal event (code, name, object) to the owner, when it takes them.</summary>
		protected void FireInternalEvent(int Code, string Name, object Data)
		{
			a(Code, Name, Data);
		}

		/// <summary>
		/// A component class's factory with the setting text conversions of the glue ("True"/"False", invariant
		/// integers; unreadable text gives the default).
		/// </summary>
		public abstract class ComponentFactory : SBComponentRegistry.ClassFactory
		{
			protected ComponentFactory()
			{
			}

			public string BoolToStr(bool Value)
			{
				return a(Value);
			}

			public string IntToStr(long Value)
			{
				return a(Value);
			}

			public bool StrToBoolDef(string Value, bool Default)
			{
				return a(Value, Default);
			}

			public int StrToIntDef(string Value, int Default)
			{
				return a(Value, Default);
			}
		}
	}

	/// <summary>The component classes' registration: the glue's class registration (sbx200t.b / sbx200t.a).</summary>
	public static class SBComponentRegistry
	{
		/// <summary>A component class: its type, construction, registration; the glue's factory under these names.</summary>
		public abstract class ClassFactory : sbx200t.lj
		{
			protected ClassFactory()
			{
			}

			public abstract Type GetComponentType();

			public abstract object CreateInstance(object AOwner, object AOwnerStruct);

			public abstract void Register();

			public abstract void Unregister();

			public override Type ce()
			{
				return GetComponentType();
			}

			public override object cf(object A_0, object A_1)
			{
				return CreateInstance(A_0, A_1);
			}

			public override void cg()
			{
				Register();
			}

			public override void ch()
			{
				Unregister();
			}
		}

		public static void Register(ClassFactory AFactory)
		{
			sbx200t.b(AFactory);
		}

		public static void Unregister(ClassFactory AFactory)
		{
			sbx200t.a(AFactory);
		}
	}
}
