/*
 * Represents a PDF indirect reference of the form "objN genN R". Changing either number through
 * SetNumbers or the properties rebuilds FData through Refresh. Reading Obj resolves the target
 * lazily through loadObj. loadObj first reuses an entry already loaded in the file's sorted root
 * list. Otherwise it loads the object from the file stream and stores it on that shared entry, so
 * later references with the same numbers get the same TElPDFIndirect.
 */
using SBStrUtils;
using SBUtils;
using SBPDFUtils;
using SBPDFCore;

namespace SBPDFCore
{
	public class TElPDFRef : TElPDFObject
	{
		protected internal int fObjN;
		protected internal int fGenN;
		protected internal TElPDFIndirect fObj;
		protected internal bool fArtifical;
		protected internal bool fLoaded;

		protected internal override void Refresh()
		{
			// For object 12, generation 0, this produces the bytes "12 0 R".
			FData = SBUtils.__Global.BytesOfString(string.Format("{0} {1} R", fObjN, fGenN));
		}

		protected internal TElPDFIndirect loadObj()
		{
			TElPDFRef lref;
			int i;
			TElPDFIndirect result;
			if (fLoaded)
			{
				result = fObj;
			}
			else
			{
				// Handle circular references
				lref = (FFile.fRoot as TElPDFRefSortedArray).Find(fObjN, fGenN);
				if ((lref != null) && lref.Loaded)
				{
					fObj = lref.Obj;
				}

				if (fObj == null)
				{
					fObj = FFile.LoadObjByRef(FFile.fStream, fObjN, fGenN);
					if (fObj != null)
					{
						fObj.fObj.FParent = fObj;
						if (lref != null)
						{
							fObj.FParent = lref;
							lref.fObj = fObj;
							lref.fLoaded = true;
						}
						else
						{
							// A loaded object whose numbers have no entry in the root list raises
							// an internal error.
							throw new EElPDFTypeError(720897, "Internal error");
						}
					}
					else if (lref != null && !((object)(lref) == (object)(this)) && (lref.Obj != null))
					{
						// Loop referential
						for (i = 0; i <= FFile.fTouched.Count - 1; i++)
						{
							// When loading fails but another registered reference already holds
							// the object, that object is accepted only if its numbers appear among
							// the file's touched xref entries.
							if (((FFile.fTouched[i] as TElPDFXrefEntry).ObjN == fObjN) &&
							    ((FFile.fTouched[i] as TElPDFXrefEntry).GenN == fGenN))
							{
								lref.fLoaded = true;
								fObj = lref.Obj;
								break;
							}
						}
					}
				}

				result = fObj;
				// On failure fLoaded stays false, so the next read of Obj repeats the lookup.
				if (fObj != null)
				{
					fLoaded = true;
				}
			}
			return result;
		}

		protected internal void wObjN(int v)
		{
			TElPDFRef self = this;
			fObjN = v;
			self.Refresh();
		}

		protected internal void wGenN(int v)
		{
			TElPDFRef self = this;
			fGenN = v;
			self.Refresh();
		}

		public TElPDFRef(TElPDFFile Owner) : base(Owner)
		{
			// first and generation numbers of the object being pointed
			fObj = null;
			fObjN = 0;
			fGenN = 0;
			fArtifical = false;
			fLoaded = false;
		}

		public override void Destroy()
		{
			fObj = null;
			base.Destroy();
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFRef self = this;
			TElPDFObject result = new TElPDFRef(FFile);
			// Base properties are copied first, then the reference numbers and load state, so the
			// copy resolves to the same target without loading again.
			self.CopyBaseProps(result);
			(result as TElPDFRef).fObjN = fObjN;
			(result as TElPDFRef).fGenN = fGenN;
			// Don't think that we should clone object as well
			(result as TElPDFRef).fObj = fObj;
			(result as TElPDFRef).fArtifical = fArtifical;
			(result as TElPDFRef).fLoaded = fLoaded;
			return result;
		}

		public void SetNumbers(int ObjNum, int GenNum)
		{
			fObjN = ObjNum;
			fGenN = GenNum;
			Refresh();
		}

		public int ObjNumber
		{
			get
			{
				return fObjN;
			}
			set
			{
				wObjN(value);
			}
		}

		public int GenNumber
		{
			get
			{
				return fGenN;
			}
			set
			{
				wGenN(value);
			}
		}

		public TElPDFIndirect Obj
		{
			get
			{
				TElPDFRef self = this;
				return self.loadObj();
			}
		}

		public bool Loaded
		{
			get
			{
				return fLoaded;
			}
		}

	}
}
