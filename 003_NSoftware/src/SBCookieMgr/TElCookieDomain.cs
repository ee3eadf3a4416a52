/*
 * Keeps the cookies for one domain name in FCookies and owns them. Clear frees every cookie before
 * emptying the list, while RemoveCookie and DeleteCookie only unlink one and leave freeing it to
 * the caller. FindSameCookie lets a caller look up an existing entry with the same identity as a
 * given cookie.
 */
namespace SBCookieMgr
{
	using System;
	using SBUtils;
	using SBLists;
	using SBStrUtils;
	using SBTypes;
	using SBBaseClasses;

	public class TElCookieDomain : SBBaseClasses.TSBDisposableBase
	{
		protected string FDomain;
		protected SBLists.ArrayList FCookies;
		protected TElCookie GetCookies(int Index)
		{
			TElCookie result = (FCookies[Index] as TElCookie);
			return result;
		}

		protected int GetCookieCount()
		{
			int result = FCookies.Count;
			return result;
		}

		public TElCookieDomain()
		{
			FCookies = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			TElCookieDomain self = this;
			self.Clear();
			FDomain = "";
			base.Destroy();
		}

		public void AddCookie(TElCookie ACookie)
		{
			// Adds the cookie only when IndexOf does not find it, so the same entry is never
			// listed twice.
			if (FCookies.IndexOf((object)ACookie) == -1)
			{
				FCookies.Add((object)ACookie);
			}

		}

		public void Clear()
		{
			TElCookie C;
			int I;
			int stop = FCookies.Count - 1;
			for (I = 0; I <= stop; I++)
			{
				C = (FCookies[I] as TElCookie);
				Object tempObject;
				tempObject = C;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				C = (TElCookie)tempObject;
			}

			FCookies.Clear();
		}

		public void RemoveCookie(TElCookie ACookie)
		{
			FCookies.Remove((object)ACookie);
		}

		public void DeleteCookie(int index)
		{
			TElCookieDomain self = this;
			// An index outside the list is ignored rather than raising an error.
			if (index >= 0 && index < self.CookieCount)
			{
				FCookies.RemoveAt(index);
			}
		}

		/// <summary>
		/// Returns the first cookie whose name and domain match ignoring case and whose path and
		/// port match exactly, or null when none matches.
		/// </summary>
		public TElCookie FindSameCookie(TElCookie Cookie)
		{
			int I;
			string Name, Domain;
			TElCookie result = null;

			TElCookieDomain self = this;
			Name = Cookie.Name.ToUpper();
			Domain = Cookie.Domain.ToUpper();
			try
			{
				int stop = self.CookieCount - 1;
				for (I = 0; I <= stop; I++)
				{
					if (self[I].Name.ToUpper() != Name)
					{
						continue;
					}

					if (self[I].Domain.ToUpper() != Domain)
					{
						continue;
					}

					if (self[I].Path != Cookie.Path)
					{
						continue;
					}

					if (self[I].Port != Cookie.Port)
					{
						continue;
					}

					result = (FCookies[I] as TElCookie);
					return result;
				}
			}
			finally
			{
				Name = "";
				Domain = "";
			}

			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("Cookies")]
		public TElCookie this[int Index]
		{
			get
			{
				TElCookieDomain self = this;
				return self.GetCookies(Index);
			}
		}

		public int CookieCount
		{
			get
			{
				TElCookieDomain self = this;
				return self.GetCookieCount();
			}
		}

		public string Domain
		{
			get { return FDomain; }
			set { FDomain = value; }
		}

	} // TElCookieDomain.
}
