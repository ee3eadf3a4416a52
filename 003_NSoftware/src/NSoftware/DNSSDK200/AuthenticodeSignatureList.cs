/*
 * A typed list of AuthenticodeSignatureInfo results. The overrides make the base list create lists
 * and items of these types, and GetItem and the indexer cast stored items back to
 * AuthenticodeSignatureInfo.
 */
using System.Collections;

namespace Nsoftware.DNSSDK200
{
	public class AuthenticodeSignatureList : sbx200jp, System.Collections.IList {
		public override sbx200jp a() { 
			sbx200jp result = new AuthenticodeSignatureList();
			return result;
		} 
		
		public override sbx200hl b() { 
			sbx200hl result = new AuthenticodeSignatureInfo();
			return result;
		} 
		
		public AuthenticodeSignatureInfo GetItem(int index) { 
			AuthenticodeSignatureList self = this;
			AuthenticodeSignatureInfo result = (AuthenticodeSignatureInfo)(self.j(index));
			return result;
		} 
		
		public AuthenticodeSignatureList() : base () {
		} 
		
		public override void cj() {
			base.cj();
		} 
		
		/// <summary>
		/// IndexerName exposes this indexer as "Signatures" instead of the default "Item" to
		/// reflection and other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public AuthenticodeSignatureInfo this[int index] {
			get {
				AuthenticodeSignatureList self = this;
				return self.GetItem(index);
			}		
		}
	} 
}
