using System.Collections;
using nsoftware.async;
namespace nsoftware.SecureBlackbox {

[sbx200jf("PGPSignatureList", "PGPSignature")]
public class sbx200er : sbx200jp, IList {
		/// <summary>
		/// Factory overrides let the base class build a list and items of matching signature types.
		/// </summary>
		public override sbx200jp a() {
			sbx200jp list = new sbx200er();
			return list;
		}

		public override sbx200hl b() {
			sbx200hl item = new sbx200ii();
			return item;
		}

		/// <summary>
		/// Reads individual signatures from the signature list.
		/// </summary>
		/// <param name="index">Index of the signature to query.</param>
		public sbx200ii a(int index){
			sbx200er list = this;
				// The cast assumes every stored item is an sbx200ii, which holds while items come
				// from b().
				sbx200ii signature = (sbx200ii) list.j(index);
				return signature;
		}

		public sbx200er() : base() {
		}

	   public override void cj() {
		   base.cj();
	   }
	
	   public override void c(sbx200jp source) {
 
		   // Assignment accepts only another signature list; any other list type goes to
		   // sbx200jo.c() before the base copy runs.
		   if (! (source is sbx200er)) {
			   sbx200jo.c();
		   }
		   base.c(source);
	   }

	/// <summary>
	/// Reads individual signatures from the signature list.
	/// </summary>
	/// <param name="index">Index of the signature to query.</param>
	[System.Runtime.CompilerServices.IndexerName("Signatures")]
	public sbx200ii this[int index]{
				get {
					sbx200er list = this;
					return list.a(index);
				}
	}



}
}
