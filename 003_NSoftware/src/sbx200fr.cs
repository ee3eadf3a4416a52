/*
 * Holds the status of a SAML status response as plain strings, plus an integer kind code and a
 * name-identifier object for the kind-specific data, and converts between these fields and the
 * SBXMLSAMLProtocol element types. a(response, handler) reads an element into the fields,
 * b(response, handler) writes the fields into a caller-supplied element, and j copies the state of
 * another instance. The public properties just forward to the small getter and setter methods. The
 * constructor must create fNameID first, because j, c, a(string), a(response, handler) and b all
 * use it.
 */
using System.Runtime.CompilerServices;

public class sbx200fr : sbx200hl
{
    protected internal string fStatusCodeSubValue;
    protected internal string fOptionalElement;
    protected internal string fStatusDetail;
    protected internal string fStatusCodeValue;
    protected internal string fStatusMessage;
    /// <summary>
    /// Kind code set by a(response, handler): 0 for a plain response, 1 for an artifact response, 2
    /// for a name ID mapping response; b adds extra output only for 2.
    /// </summary>
    protected internal int fResponseType;
    protected internal sbx200s5 fNameID;

    public int ResponseType
    {
        get
        {
            return k();
        }
        set
        {
            a(value);
        }
    }

    public string NameID
    {
        get
        {
            return c();
        }
        set
        {
            // Goes through a(string), which hands the text and the existing fNameID object to
            // sbx200fa.ot.cwu.a; the field itself is not reassigned here.
            a(value);
        }
    }

    public string StatusCodeSubValue
    {
        get
        {
            return e();
        }
        set
        {
            b(value);
        }
    }

    public string OptionalElement
    {
        get
        {
            return f();
        }
        set
        {
            c(value);
        }
    }

    public string StatusDetail
    {
        get
        {
            return g();
        }
        set
        {
            d(value);
        }
    }

    public string StatusCodeValue
    {
        get
        {
            return h();
        }
        set
        {
            e(value);
        }
    }

    public string StatusMessage
    {
        get
        {
            return j();
        }
        set
        {
            f(value);
        }
    }

    public override sbx200hl i()
    {
        // Returns a new instance with constructor defaults, not a copy; state is copied separately
        // through j.
        sbx200hl clone = new sbx200fr();
        return clone;
    }

    public override void j(sbx200hl source)
    {
        // The casts below need source to be an sbx200fr.
        if (!(source is sbx200fr))
        {
            sbx200jo.c();
        }

        // The name ID is copied through fNameID.j into this instance's own object rather than by
        // assigning the source's reference; the other fields are read through the source's
        // properties.
        fNameID.j((sbx200hl)((sbx200fr)source).fNameID);
        fStatusCodeSubValue = ((sbx200fr)source).StatusCodeSubValue;
        fOptionalElement = ((sbx200fr)source).OptionalElement;
        fStatusDetail = ((sbx200fr)source).StatusDetail;
        fStatusCodeValue = ((sbx200fr)source).StatusCodeValue;
        fStatusMessage = ((sbx200fr)source).StatusMessage;
        fResponseType = ((sbx200fr)source).ResponseType;
    }

    public void a(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
    {
        // Each status part is optional; when a part is missing, its field keeps its earlier value,
        // for example "" straight after construction.
        if (response.Status.StatusCode != null)
        {
            fStatusCodeValue = response.Status.StatusCode.Value;
            fStatusCodeSubValue = response.Status.StatusCode.SubValue;
        }
        if (response.Status.StatusMessage != null)
        {
            fStatusMessage = response.Status.StatusMessage.StatusMessage;
        }
        if (response.Status.StatusDetail != null)
        {
            fStatusDetail = response.Status.StatusDetail.TextValue;
        }
        // The kind is checked in this order; if none of the three types match, fResponseType keeps
        // its previous value. For an artifact response, only the Optional element's inner XML is
        // kept, as a string.
        if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
        {
            fResponseType = 0;
        }
        else if (response is SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)
        {
            fResponseType = 1;
            fOptionalElement = ((SBXMLSAMLProtocol.TElSAMLArtifactResponseElement)response).Optional.InnerXML;
        }
        else if (response is SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)
        {
            fResponseType = 2;
            fNameID.a(((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)response).NameID, securityHandler);
        }
    }

    public void b(SBXMLSAMLProtocol.TElSAMLStatusResponseType response, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
    {
        // Status and StatusCode are always replaced with new elements, even when both code strings
        // are empty, while message and detail are only added when sbx200jo.y returns false for the
        // stored text.
        response.Status = new SBXMLSAMLProtocol.TElSAMLStatusElement();
        response.Status.StatusCode = new SBXMLSAMLProtocol.TElSAMLStatusCodeElement();
        response.Status.StatusCode.Value = fStatusCodeValue;
        response.Status.StatusCode.SubValue = fStatusCodeSubValue;
        if (!sbx200jo.y(fStatusMessage))
        {
            response.Status.StatusMessage = new SBXMLSAMLProtocol.TElSAMLStatusMessageElement();
            response.Status.StatusMessage.StatusMessage = fStatusMessage;
        }
        if (!sbx200jo.y(fStatusDetail))
        {
            response.Status.StatusDetail = new SBXMLSAMLProtocol.TElSAMLStatusDetailElement();
            response.Status.StatusDetail.TextValue = fStatusDetail;
        }
        // Kind 1 adds nothing, so fOptionalElement is not written back; kind 2 needs response to
        // be a TElSAMLNameIDMappingResponseElement, or the cast throws.
        if (fResponseType == 1)
        {
        }
        else if (fResponseType == 2)
        {
            ((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)response).NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
            fNameID.b(((SBXMLSAMLProtocol.TElSAMLNameIDMappingResponseElement)response).NameID, securityHandler);
        }
    }

    public string c()
    {
        // The getter's text is whatever sbx200s5.ToString produces for the current name ID.
        string result = fNameID.ToString();
        return result;
    }

    public void a(string value)
    {
        sbx200fa.ot.cwu.a(value, fNameID);
    }

    public string e()
    {
        string result = fStatusCodeSubValue;
        return result;
    }

    public void b(string value)
    {
        fStatusCodeSubValue = value;
    }

    public string f()
    {
        string result = fOptionalElement;
        return result;
    }

    public void c(string value)
    {
        fOptionalElement = value;
    }

    public string g()
    {
        string result = fStatusDetail;
        return result;
    }

    public void d(string value)
    {
        fStatusDetail = value;
    }

    public string h()
    {
        string result = fStatusCodeValue;
        return result;
    }

    public void e(string value)
    {
        fStatusCodeValue = value;
    }

    public string j()
    {
        string result = fStatusMessage;
        return result;
    }

    public void f(string value)
    {
        fStatusMessage = value;
    }

    public int k()
    {
        int result = fResponseType;
        return result;
    }

    public void a(int value)
    {
        fResponseType = value;
    }

    public sbx200fr()
    {
        fNameID = new sbx200s5();
        fStatusCodeSubValue = "";
        fOptionalElement = "";
        fStatusDetail = "";
        fStatusCodeValue = "";
        fStatusMessage = "";
        fResponseType = 0;
    }

    public override void cj()
    {
        object nameID = fNameID;
        // fNameID is passed by reference so sbx200jo.a can replace it, and the result is stored
        // back before the base class's cj runs.
        sbx200jo.a(ref nameID);
        fNameID = (sbx200s5)nameID;
        base.cj();
    }
}
