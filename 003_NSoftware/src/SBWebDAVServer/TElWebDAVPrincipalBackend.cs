/*
 * Base for principal stores: each virtual member throws EElWebDAVServerError unless a subclass
 * overrides it, so a backend must supply every operation it is asked for. CollectionExists is the
 * one concrete check; it fetches the collection URLs through GetPrincipalCollectionSet and scans
 * them for a match. The nested MetaClass reports the type through a shared instance and refuses to
 * construct one.
 */
using System;

using SBBaseClasses;
using SBWebDAVCommon;

namespace SBWebDAVServer
{
	/// <summary>
	/// Principal backend (provider) interface.
	/// </summary>
	public abstract class TElWebDAVPrincipalBackend : TSBDisposableBase, IDisposable
	{
		public TElWebDAVPrincipalBackend() : base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// The base versions of BeginRead, BeginWrite and Done throw, so any subclass that is
		/// called through them must override them.
		/// </summary>
		public virtual void BeginRead()
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual void BeginWrite()
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual void Done()
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual long AddPrincipal(TElWebDAVPrincipal Principal)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool RemovePrincipal(TElWebDAVPrincipal Principal)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool RemovePrincipal(string URL)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool PrincipalExists(string URL)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual TElWebDAVPrincipal FindPrincipalByURL(string URL)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual TElWebDAVPrincipal FindPrincipalByName(string Name)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool GetGroupMemberSet(string URL, SBStringList.TElStringList List)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool GetGroupMembership(string URL, SBStringList.TElStringList List)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool GetPrincipalCollectionSet(string URL, SBStringList.TElStringList List)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool GetPrincipalAddressBookHomeSet(string URL, SBStringList.TElStringList List)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool GetPrincipalCalendarHomeSet(string URL, SBStringList.TElStringList List)
		{
			throw new EElWebDAVServerError("Not implemented");
		}

		public virtual bool EnumPrincipals(string URL, SBStringList.TElStringList List)
		{
			throw new EElWebDAVServerError("Not implemented");
		}
		
		public bool CollectionExists(string URL)
		{
			bool Result;
			SBStringList.TElStringList Principals;

			Result = false;
			Principals = new SBStringList.TElStringList();
			try
			{
				// Passes an empty URL and stops with false when the subclass reports failure; a
				// GetPrincipalCollectionSet that is not overridden throws here instead.
				if (!GetPrincipalCollectionSet(SBStrUtils.__Global.EmptyString, Principals))
					return Result;
				for (int stop = Principals.Count - 1, i = 0; i <= stop; i++)
				{
					// The first entry equal to URL ends the search with true. For example, the
					// list {"/principals/"} with the URL "/principals/" gives true, and an empty
					// list gives false.
					if (SBStrUtils.__Global.StringEquals(URL, Principals[i]))
					{
						Result = true;
						return Result;
					}
				}
			}
			finally
			{
				// The finally block runs on every exit, including the early returns and an
				// exception from the backend call, so the temporary list is always freed.
				object TempObj = Principals;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Principals = (SBStringList.TElStringList)TempObj;
			}
			return Result;
		}

		public class MetaClass
		{
			/// <summary>
			/// A single instance built by the static constructor, which GetMetaClass returns.
			/// </summary>
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass()
			{
			}

			public virtual Type ActualType()
			{
				return typeof(TElWebDAVPrincipalBackend);
			}

			public virtual object @new()
			{
				// Creating an instance fails because the described class is abstract, while
				// ActualType still reports the base type.
				throw new Exception("abstract method");
			}
		}

		/// <summary>
		/// Returns the class metadata.
		/// </summary>
		/// <returns>Class metadata</returns>
		public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }
	}
}
