/*
 * Holds a flat list of XMLKeyInfoItem entries built from the X509Data parts of an XML KeyInfo.
 * LoadFromKeyInfo clears the list and then adds one item for each issuer and serial pair, one for
 * each subject RDN and one for each subject key identifier. Within each X509Data item they are
 * added in that order, and KeyInfo items of other kinds are ignored. If setting an item's values
 * throws, that item is freed before it is added and the exception is rethrown. Items already added
 * stay in the list.
 */
using System;
using System.Collections;
using SBXMLSec;
namespace SBXMLTools {
	
	[SBJavaClass("XMLKeyInfoList", "XMLKeyInfoItem")]
	public class XMLKeyInfoList : ObjectList, IList  {
		
		public override ObjectList CreateList() {
			ObjectList list = new XMLKeyInfoList();
			return list;
		}
		
		public override ObjectListItem CreateItem() {
			ObjectListItem item = new XMLKeyInfoItem();
			return item;
		}
		
		public XMLKeyInfoItem GetKeyInfoItem( int index ) {
			XMLKeyInfoItem item = (XMLKeyInfoItem) GetObject( index );
			return item;
		}
		
		public XMLKeyInfoList() : base() {
		}
		public override void Destroy() {
			base.Destroy();
		}
		/// <summary>
		/// Only another XMLKeyInfoList can be assigned; any other ObjectList type raises an
		/// invalid-type error before anything is copied.
		/// </summary>
		public override void Assign( ObjectList source ) {
			if ( !( source is XMLKeyInfoList ) ) {
				CommonUtils.RaiseInvalidType();
			}
			base.Assign( source );
		}
		
		public void LoadFromKeyInfo( TElXMLKeyInfo source ) {
			Clear();
			XMLKeyInfoItem item;
			TElXMLKeyInfoItem keyInfoItem;
			TElXMLKeyInfoX509Data x509Data;
			int i, j;
			int lastIndex = (int)( source.Count - 1 );
			for ( i = 0; i <= lastIndex; ++i ) {
				keyInfoItem = source[ i ];
				if ( keyInfoItem is TElXMLKeyInfoX509Data ) {
					x509Data = ( keyInfoItem as TElXMLKeyInfoX509Data );
					// Issuer names are read from the issuer entry at index j and serial numbers
					// from the matching SerialNumbers entry, so the two are paired by position.
					int lastSubIndex = (int)( x509Data.IssuerSerialCount - 1 );
					for ( j = 0; j <= lastSubIndex; ++j ) {
						item = new XMLKeyInfoItem();
						try {
							item.SetIssuer( x509Data[ j ].SaveToDNString() );
							item.SetSerialNumber( x509Data.get_SerialNumbers( j ) );
						}
						catch ( Exception ) {
							Object obj = item;
							CommonUtils.FreeAndNil( ref obj );
							item = (XMLKeyInfoItem) obj;
							throw;
						}
						AddObject( (Object) item );
					}
					lastSubIndex = (int)( x509Data.SubjectRDNCount - 1 );
					for ( j = 0; j <= lastSubIndex; ++j ) {
						item = new XMLKeyInfoItem();
						try {
							item.SetSubjectRDN( x509Data.get_SubjectRDNs( j ).SaveToDNString() );
						}
						catch ( Exception ) {
							Object obj = item;
							CommonUtils.FreeAndNil( ref obj );
							item = (XMLKeyInfoItem) obj;
							throw;
						}
						AddObject( (Object) item );
					}
					lastSubIndex = (int)( x509Data.SKICount - 1 );
					for ( j = 0; j <= lastSubIndex; ++j ) {
						item = new XMLKeyInfoItem();
						try {
							item.SetSubjectKeyID( x509Data.get_SKIs( j ) );
						}
						catch ( Exception ) {
							Object obj = item;
							CommonUtils.FreeAndNil( ref obj );
							item = (XMLKeyInfoItem) obj;
							throw;
						}
						AddObject( (Object) item );
					}
					
				}
			}
			
		}
		
		/// <summary>
		/// The indexer is published under the name KeyInfoItems and returns the item at the given
		/// position, cast to XMLKeyInfoItem.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("KeyInfoItems")]
		public XMLKeyInfoItem this[int index] {
			get {
				return GetKeyInfoItem( index );
			}
		}
	}
}
