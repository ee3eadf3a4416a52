/*
 * Defines a base authentication source for a SAML identity provider. Every virtual member throws
 * EElSAMLError with the message "Not implemented": clearing, adding, removing and checking
 * ID/token pairs, and reading or writing identifiers and attributes per format. A working source
 * is therefore a subclass that overrides each member its callers use.
 */
using System;
using System.Configuration.Assemblies;
using System.Runtime.InteropServices.ComTypes;

namespace SBSAMLIdentityProvider
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSAMLIDPCustomAuthSource : SBBaseClasses.TSBDisposableBase
	{
        public virtual void Clear()
        {
            throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
        }
        public virtual void Add(string ID, string AuthToken)
        {
            throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
        }
        public virtual void Remove(string ID)
        {
            throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
        }
        /// <summary>
        /// Check does not report failure with false here: without an override it throws, so callers
        /// that only test the bool still have to handle EElSAMLError.
        /// </summary>
        public virtual bool Check(string ID, string AuthToken)
        {
            throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
        }
	    public virtual string[] GetSupportedIdentifierTypes()
	    {
	        throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
	    }
	    public virtual string GetIdentifier(string ID, string Format)
	    {
	        throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
	    }
	    public virtual void SetIdentifier(string ID, string Format, string Value)
	    {
	        throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
	    }
	    /// <summary>
	    /// GetAttribute receives an attribute element and returns one, but the base never returns,
	    /// so a value only comes back from a subclass override.
	    /// </summary>
	    public virtual SBXMLSAMLCore.TElSAMLAttributeElement GetAttribute(string ID, string Format, SBXMLSAMLCore.TElSAMLAttributeElement Attribute)
	    {
	        throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
	    }
	    public virtual bool SetAttribute(string ID, string Format, SBXMLSAMLCore.TElSAMLAttributeElement Attribute)
	    {
	        throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
	    }
	}

	
	
}
