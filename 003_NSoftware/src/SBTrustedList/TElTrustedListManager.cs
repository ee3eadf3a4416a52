/*
 * Keeps a cache of trust service status lists fetched over HTTP, checks their XML signatures,
 * decides which lists can be trusted, and then reports whether a given X.509 certificate belongs
 * to a listed trust service and what its status is. The public preload and query methods all lead
 * into InternalPreloadTSL. That method creates an item, has DownloadTSL move it through fetching
 * and parsing, and has ValidateTSL move it through the signature and signer checks, recording
 * progress in the item's State and in its retrieve and validation logs. Items sit in three lists
 * guarded by one shared reader/writer lock: current items, outdated items moved aside by
 * UpdateTSLs, and pivot items fetched only to widen the set of accepted EU LOTL signing
 * certificates. GetQualifiedStatusEx refreshes outdated lists, loads the lists for the
 * certificate's countries, then searches the trusted items for a matching service.
 */
using System;
using SBTrustedListCore;
using SBTrustedList;
using SBCustomCertStorage;
using SBStringList;
using SBX509;
using SBHTTPSClient;
using SBCertValidator;
using SBXMLCore;
using System.IO;
using SBXMLAdESIntf;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBConstants;
using SBSharedResource;
using SBXMLUtils;

namespace SBTrustedList
{

/// <summary>
/// Manager component for downloaded trust lists. Item State values are set in a fixed order: 0
/// before download, 1 while downloading, 2 after a full download, 3 after the XML parses, 4 after
/// the TSL parses, 5 after the signature checks out, 6 when the signer check fails, and 7 once the
/// list is trusted.
/// </summary>
public class TElTrustedListManager : TSBControlBase
{
    /// <summary>
    /// HTTP client used when a caller passes none; created on first use by GetHTTPClient unless one
    /// is assigned.
    /// </summary>
    private TElHTTPSClient FHTTPClient;
    /// <summary>
    /// Certificate validator used when a caller passes none; created on first use by
    /// GetCertificateValidator unless one is assigned.
    /// </summary>
    private TElX509CertificateValidator FCertificateValidator;
    /// <summary>
    /// True only when this object created FHTTPClient itself, so only then do SetHTTPClient and
    /// Destroy free it.
    /// </summary>
    private bool FOwnHTTPClient;
    /// <summary>
    /// True only when this object created FCertificateValidator, so only then do
    /// SetCertificateValidator and Destroy free it.
    /// </summary>
    private bool FOwnCertificateValidator;
    /// <summary>
    /// Current items, searched by URL and by GetQualifiedStatusEx; Count and the indexer expose
    /// only this list.
    /// </summary>
    private ArrayList FItems;
    /// <summary>
    /// Items UpdateTSLs found past their NextUpdate time; they are kept for their logs and freed
    /// only by ClearAllItems.
    /// </summary>
    private ArrayList FOutdatedItems;
    /// <summary>
    /// Items fetched from the LOTL's scheme information URIs while hunting for an accepted LOTL
    /// signer; they are never searched for certificate status.
    /// </summary>
    private ArrayList FPivotItems;
    /// <summary>
    /// Reader/writer lock around all three item lists; every WaitToRead or WaitToWrite is paired
    /// with Done in a finally block.
    /// </summary>
    private TElSharedResource FSynchronizer;
    /// <summary>
    /// Cached concatenation of every item's retrieve log, rebuilt by GetRetrieveLog whenever it is
    /// empty.
    /// </summary>
    private TElStringList FRetrieveLog;
    /// <summary>
    /// Cached concatenation of every item's validation log, rebuilt by GetValidationLog whenever it
    /// is empty.
    /// </summary>
    private TElStringList FValidationLog;
    /// <summary>
    /// Accepted LOTL signing certificates; null until first read through EULOTLCertificates and
    /// reset to null by Clear.
    /// </summary>
    private TElCustomCertStorage FEULOTLCerts;
    private TSBTSLManagerErrorEvent FOnError;
    private TSBTSLManagerHTTPErrorEvent FOnHTTPError;

    /// <summary>
    /// Converts an exception into the error event, taking the error code from ESecureBlackboxError
    /// and using 0 for any other exception type.
    /// </summary>
    private void DoError(Exception E)
    {
        if ((E as ESecureBlackboxError) != null)
            DoError((E as ESecureBlackboxError).ErrorCode, E.Message);
        else
            DoError(0, E.Message);
    }

    /// <summary>
    /// Raises OnError only when a handler is attached; with no handler the error is silently
    /// dropped.
    /// </summary>
    private void DoError(int ErrorCode, string ErrorMsg)
    {
        if (FOnError != null)
            FOnError(this, ErrorCode, ErrorMsg);
    }

    /// <summary>
    /// Raises OnHTTPError with the server status code, used when a download returns anything other
    /// than 200.
    /// </summary>
    private void DoHTTPError(int ResponseCode)
    {
        if (FOnHTTPError != null)
            FOnHTTPError(this, ResponseCode);
    }

    /// <summary>
    /// Builds a log line from a prefix and an exception, e.g. an ESecureBlackboxError with code 5
    /// and message "x" under "Failed to parse TSL" gives "Failed to parse TSL, error code: 5,
    /// message: x".
    /// </summary>
    private string FormatException(Exception E, string Msg)
    {
        string Result = "";
        if ((E as ESecureBlackboxError) != null)
            Result = Msg + ", error code: " + SBStrUtils.__Global.IntToStr((E as ESecureBlackboxError).ErrorCode) + ", message: " + E.Message;
        else
            Result = Msg + ", error message: " + E.Message;
        return Result;
    }

    /// <summary>
    /// Linear search of the current items only, so URLs held only by pivot or outdated items return
    /// null; the first exact, case-sensitive match wins.
    /// </summary>
    private TElTSLManagerItem GetItemByURL(string URL)
    {
        FSynchronizer.WaitToRead();
        try
        {
            for (int i = 0; i <= FItems.Count - 1; i++)
            {
                TElTSLManagerItem Item = FItems[i] as TElTSLManagerItem;
                if (Item.URL == URL)
                    return Item;
            }
            return null;
        }
        finally
        {
            FSynchronizer.Done();
        }
    }

    /// <summary>
    /// Same search as GetItemByURL but over the pivot items, used by ValidateTSL so that each pivot
    /// URL is fetched at most once.
    /// </summary>
    private TElTSLManagerItem GetPivotItemByURL(string URL)
    {
        FSynchronizer.WaitToRead();
        try
        {
            for (int i = 0; i <= FPivotItems.Count - 1; i++)
            {
                TElTSLManagerItem Item = FPivotItems[i] as TElTSLManagerItem;
                if (Item.URL == URL)
                    return Item;
            }
            return null;
        }
        finally
        {
            FSynchronizer.Done();
        }
    }

    /// <summary>
    /// Returns the first current item whose TSL type is the EU list-of-the-lists type, whatever its
    /// State, or null.
    /// </summary>
    private TElTSLManagerItem GetEULOTLItem()
    {
        FSynchronizer.WaitToRead();
        try
        {
            for (int i = 0; i <= FItems.Count - 1; i++)
            {
                TElTSLManagerItem Item = FItems[i] as TElTSLManagerItem;
                // Reads Item.TSL for every item, including items that never parsed, so the TSL
                // object is expected to exist from creation onward.
                if (Item.TSL.SchemeInformation.TSLType == "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUlistofthelists")
                    return Item;
            }
            return null;
        }
        finally
        {
            FSynchronizer.Done();
        }
    }

    /// <summary>
    /// Frees every item in all three lists under the write lock; the slots are set to null before
    /// each list is cleared.
    /// </summary>
    private void ClearAllItems()
    {
        FSynchronizer.WaitToWrite();
        try
        {
            for (int i = FItems.Count - 1; i >= 0; i--)
            {
                (FItems[i] as TElTSLManagerItem).Free();
                FItems[i] = null;
            }
            FItems.Clear();
            for (int i = FOutdatedItems.Count - 1; i >= 0; i--)
            {
                (FOutdatedItems[i] as TElTSLManagerItem).Free();
                FOutdatedItems[i] = null;
            }
            FOutdatedItems.Clear();
            for (int i = FPivotItems.Count - 1; i >= 0; i--)
            {
                (FPivotItems[i] as TElTSLManagerItem).Free();
                FPivotItems[i] = null;
            }
            FPivotItems.Clear();
        }
        finally
        {
            FSynchronizer.Done();
        }
    }

    /// <summary>
    /// Builds the accepted LOTL signer store on first use from the embedded certificates, and
    /// afterward returns the same store, which ValidateTSL may extend.
    /// </summary>
    private TElCustomCertStorage GetEULOTLCertificates()
    {
        if (FEULOTLCerts == null)
        {
            FEULOTLCerts = new TElMemoryCertStorage(null);
            TElX509Certificate Cert = new TElX509Certificate(null);
            try
            {
                // One certificate object is reused for every load; each Base64 entry is loaded
                // into it and added to the store by LoadCert, and a failed entry is skipped.
                LoadCert(Cert, "MIIGZzCCBE+gAwIBAgIQEAAAAAAAH6yPXvnVxqcEcDANBgkqhkiG9w0BAQUFADAzMQswCQYDVQQGEwJCRTETMBEGA1UEAxMKQ2l0aXplbiBDQTEPMA0GA1UEBRMGMjAxNTA4MB4XDTE1MDUwMTE4NTQ1NFoXDTI1MDQyNTIzNTk1OVowczELMAkGA1UEBhMCQkUxJzAlBgNVBAMTHkplYW4tTWFyYyBWZXJiZXJndCAoU2lnbmF0dXJlKTERMA8GA1UEBBMIVmVyYmVyZ3QxEjAQBgNVBCoTCUplYW4tTWFyYzEUMBIGA1UEBRMLNjcwMjIzMzAzNDAwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCwbnf998lxC5nc7YZUhnMIQ+n3VAjrFU2IOIzmHHSJ6aMASYOMYOlLx7XDrjbmh/MyhlpGYmNsF0iLwEYWXNwF4ChmfHqvoI/P29aqNkcojV2cFpZj+ocgnyf+f2cwn3z/kGh9kI6x4eS5IroFpABvzxWi0WD3W7wSJKyeRoMaGOtw07iA43S4fjDzjkKTYGor6PIOv6UtCfrZqPjTg+822kFhERz/3KiqSn2Hx324IIN/mZCSDd5ixKl0tdCsX+bPbXJI4tOyE0RDUl5/+iMAQWjli45opKj8eTMx2kmSycw9Du4zkFzgnp81XGDqEHZp53wSg8uZ5QR8EUjU3xNbAgMBAAGjggI1MIICMTAfBgNVHSMEGDAWgBRqb1HlzCddZQnuqBsSlAPwQKAI8jBwBggrBgEFBQcBAQRkMGIwNgYIKwYBBQUHMAKGKmh0dHA6Ly9jZXJ0cy5laWQuYmVsZ2l1bS5iZS9iZWxnaXVtcnMzLmNydDAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuZWlkLmJlbGdpdW0uYmUvMjCCARgGA1UdIASCAQ8wggELMIIBBwYHYDgKAQECATCB+zAsBggrBgEFBQcCARYgaHR0cDovL3JlcG9zaXRvcnkuZWlkLmJlbGdpdW0uYmUwgcoGCCsGAQUFBwICMIG9GoG6R2VicnVpayBvbmRlcndvcnBlbiBhYW4gYWFuc3ByYWtlbGlqa2hlaWRzYmVwZXJraW5nZW4sIHppZSBDUFMgLSBVc2FnZSBzb3VtaXMgw6AgZGVzIGxpbWl0YXRpb25zIGRlIHJlc3BvbnNhYmlsaXTDqSwgdm9pciBDUFMgLSBWZXJ3ZW5kdW5nIHVudGVybGllZ3QgSGFmdHVuZ3NiZXNjaHLDpG5rdW5nZW4sIGdlbcOkc3MgQ1BTMDkGA1UdHwQyMDAwLqAsoCqGKGh0dHA6Ly9jcmwuZWlkLmJlbGdpdW0uYmUvZWlkYzIwMTUwOC5jcmwwDgYDVR0PAQH/BAQDAgZAMBEGCWCGSAGG+EIBAQQEAwIFIDAiBggrBgEFBQcBAwQWMBQwCAYGBACORgEBMAgGBgQAjkYBBDANBgkqhkiG9w0BAQUFAAOCAgEAJ9OdfZ1C/G+mWS/MaTIK80oGEjapyYgZnXxJ5sFuUGv4oKev2Tq9FwzeKTpo+ufb6chMSWDguX+HkkwBlCj8Dt3ND4FFDzAsgoGnorKuWkO54Pa8KpXEb7OjsWvMnJhz2iG/rEnm7b2QjN/jxbS7ZzCJhW6mXuQ1K9FUnO6VzBV59N3KdoIUEEXZlPMVYhlQEJPG3PsmMXUwcQthDQgRpgbyiPPtzUJdS86dZu0eRds2xjAAzl7EVnHvSVcBFwaikB9YuECb7NfjD9yU+WshStCjvZb1aW9qGQXb5RrWP2kdKe6VMKsQh9dwpXPZ0cFABK9IJxAJB0vhV0JKD9FtcCJ4GA8oxX5Ul57oHGeFBVazT+OKaaNwNM/1zpowv6QwYowX4Y9NZJ/CYRkMNeNwCuB88mvDvIZY/a/IZTzVwqX2KuGZeFTJInN8esUu1uROd3jRkguSs93R/6Ch8xOS6uyeNY7IyrlW9IbSJ6Sza9viZRN8FhQARNa0sLPwXeX2zHUQ1xLSU2+E0E7ruBtMT0o5jTbViDmrmSb0PPmbSRnBlLsjf8PcgKkRzrGUDWfhoGnqu4dJs3uipwsPPVaoInZ26DIPgEDlneLmYi9Kt3T+yxG57lOq8E9Ip6HzBeiTXKGB+C5o484w32E97mtnP6dvMLL7VsoyegfJhO/3/lU=");
                LoadCert(Cert, "MIIHATCCBOmgAwIBAgIDGpmWMA0GCSqGSIb3DQEBCwUAME4xCzAJBgNVBAYTAkxVMRYwFAYDVQQKDA1MdXhUcnVzdCBTLkEuMScwJQYDVQQDDB5MdXhUcnVzdCBHbG9iYWwgUXVhbGlmaWVkIENBIDMwHhcNMTYwOTE1MDkwMDEyWhcNMTkwOTE1MDkwMDEyWjCB/TELMAkGA1UEBhMCQkUxCzAJBgNVBAcTAkJFMRwwGgYDVQQKExNFdXJvcGVhbiBDb21taXNzaW9uMRUwEwYDVQQLEwwwOTQ5LjM4My4zNDIxHDAaBgNVBAMTE01hYXJ0ZW4gSm9yaXMgT3R0b3kxDjAMBgNVBAQTBU90dG95MRYwFAYDVQQqEw1NYWFydGVuIEpvcmlzMR0wGwYDVQQFExQxMDMwNDQ0NDExMDA4MDgzNzU5MjEpMCcGCSqGSIb3DQEJARYabWFhcnRlbi5vdHRveUBlYy5ldXJvcGEuZXUxHDAaBgNVBAwTE1Byb2Zlc3Npb25hbCBQZXJzb24wggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCyUn5NvdLXpWSAPF7S+tOy/M6uY8Un5sNt2cHIOs/OHvcfY+ghBXwz91EffNXku2RKqwgw3+dyRBI1eOq2l7r0z9dgNd40zB7a/p9M10SsDT41MJB5iQRYE4kQ73FGA61oXD530fYNzxCA9dWXzQ40L+wdpPbrVtfgi+pRTZSXocZF2VHpuiPEVexHPHt68rX/G8pYHg7zmYOEBPLsjjQAwbrVZIKb9Ypgkwb4ziaFg6UZemMfRtl7S08UWjjhOUUjZ+216ie9V6cMSXzg+5Co9HVSXPdqooNhMrOShTI7IzDja3rXAcw6TkvPDgZEpCJZ73HCxz+DWnW7D2JuXMelAgMBAAGjggI2MIICMjAMBgNVHRMBAf8EAjAAMGYGCCsGAQUFBwEBBFowWDAnBggrBgEFBQcwAYYbaHR0cDovL3FjYS5vY3NwLmx1eHRydXN0Lmx1MC0GCCsGAQUFBzAChiFodHRwOi8vY2EubHV4dHJ1c3QubHUvTFRHUUNBMy5jcnQwggEeBgNVHSAEggEVMIIBETCCAQMGCCuBKwEBCgMBMIH2MIHHBggrBgEFBQcCAjCBuhqBt0x1eFRydXN0IFF1YWxpZmllZCBDZXJ0aWZpY2F0ZSBvbiBTU0NEIGNvbXBsaWFudCB3aXRoIEVUU0kgVFMgMTAxIDQ1NiBRQ1ArIGNlcnRpZmljYXRlIHBvbGljeS4gS2V5IEdlbmVyYXRpb24gYnkgQ1NQLiBTb2xlIEF1dGhvcmlzZWQgVXNhZ2U6IFN1cHBvcnQgb2YgUXVhbGlmaWVkIEVsZWN0cm9uaWMgU2lnbmF0dXJlLjAqBggrBgEFBQcCARYeaHR0cHM6Ly9yZXBvc2l0b3J5Lmx1eHRydXN0Lmx1MAgGBgQAizABATAiBggrBgEFBQcBAwQWMBQwCAYGBACORgEBMAgGBgQAjkYBBDALBgNVHQ8EBAMCBkAwHwYDVR0jBBgwFoAUY4/CiwOxq47YU0eWHZmoffasqHUwMwYDVR0fBCwwKjAooCagJIYiaHR0cDovL2NybC5sdXh0cnVzdC5sdS9MVEdRQ0EzLmNybDARBgNVHQ4ECgQIR8OxCQGxgiswDQYJKoZIhvcNAQELBQADggIBACWb5+Xt6sOaxE8bpakXFo2BoWYphyq5XAXRM6e7QDS57CaHW8Ly6ep0I23EZ3KcI3mpqg2UDaEZhGhvnE/SVEyh4go6E8Hljv9iyrdGccc+RgTM87rbkoUi6sZ+BcLlG7WNo2c5BqRyElch5o1/9AEnft3inLK4R47BHtbRkf/FkptiQWjSVzJ6LEHIi8EF215Qg5X/yaUQdxIfMPcQ580rGujGN/Dl2H9rxBUdPUCO0i7zbPeJtfah1zSXxYjy9V4x2Q+cVbcMpa5fSys9c/YQA6XAkA5oKrkSsjCGBULDi2APC3FMehp6BcI/5k202iwebq3xgDWFvuD+swgZ8P0YxS4dZMcjtseYvzGCArFEcoI7buZb30A/Z7K3qx3D895NHupfz20dskujjCV7PVgxx0PCXJPBquuPFV+aYgDCLr7XQMmU8wo0HGKZ/mXThY2F2POLF0uKgY6F5mZBIhRYU5IgybGrayqEpaEcr8LMBKzr2DRpLzDojU5k9apmVnoQJ2cSfTrQ87ZXOaG+6h/Md6cVaUI0J8iOpFLinKRGRBEkwE+pxFE2tOoyaK9iLKurRYdfd8WETatEsEyi4o4CFPD//bthgwvSl0Cfrkj8V5lIR13140D+NQtX0vSx/PHq5ySOKq9ZPUo42r8ihX/ZP0Z+Vrg5ATqpSCcqn01Z");
                LoadCert(Cert, "MIIHDjCCBPagAwIBAgIDHiEoMA0GCSqGSIb3DQEBCwUAME4xCzAJBgNVBAYTAkxVMRYwFAYDVQQKDA1MdXhUcnVzdCBTLkEuMScwJQYDVQQDDB5MdXhUcnVzdCBHbG9iYWwgUXVhbGlmaWVkIENBIDMwHhcNMTcwNTExMTAyNzI1WhcNMjAwNTExMTAyNzI1WjCCAQkxCzAJBgNVBAYTAk5MMQswCQYDVQQHEwJCRTEcMBoGA1UEChMTRXVyb3BlYW4gQ29tbWlzc2lvbjEVMBMGA1UECxMMMDk0OS4zODMuMzQyMSEwHwYDVQQDExhNaWNoYWVsIFRoZW9kb29yIGRlIEJvZXIxEDAOBgNVBAQTB2RlIEJvZXIxGTAXBgNVBCoTEE1pY2hhZWwgVGhlb2Rvb3IxHTAbBgNVBAUTFDEwMzAzOTY5NDUwMDg1MDQ2NDI0MSswKQYJKoZIhvcNAQkBFhxtaWNoYWVsLmRlLWJvZXJAZWMuZXVyb3BhLmV1MRwwGgYDVQQMExNQcm9mZXNzaW9uYWwgUGVyc29uMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAq2G70g/Tsyt8nyI1PXYHgIm6a6DawB2ATZMsMxkS1flXjkPNMd/e1Go/G1+IFsqA6iBlfxmFhABJa9FbFallOMBrE3Ao0SdHpT4UbrhVyWx5iV/DjInxPMCzx3Przus3CVy7YhKHO9Jt/qPruWeLCf3YFMV8N02lig904Vbc6pxjx5yqKij7skHSiMyAzdgw/VIQZjJF8PiA10eguvwgS/BU6ip5M03DoGOZPBvIt3q/Av4YHtd7LaOFTYl/zRcn2f12FqO4JMiNR5LxfByRbMmUJQe8sjtC0/ho7cG3BWuusLUe/LtQIGCT/uXXdF9qKuOiPDQ3OpfhJIhElaJPpwIDAQABo4ICNjCCAjIwDAYDVR0TAQH/BAIwADBmBggrBgEFBQcBAQRaMFgwJwYIKwYBBQUHMAGGG2h0dHA6Ly9xY2Eub2NzcC5sdXh0cnVzdC5sdTAtBggrBgEFBQcwAoYhaHR0cDovL2NhLmx1eHRydXN0Lmx1L0xUR1FDQTMuY3J0MIIBHgYDVR0gBIIBFTCCAREwggEDBggrgSsBAQoDATCB9jCBxwYIKwYBBQUHAgIwgboagbdMdXhUcnVzdCBRdWFsaWZpZWQgQ2VydGlmaWNhdGUgb24gU1NDRCBjb21wbGlhbnQgd2l0aCBFVFNJIFRTIDEwMSA0NTYgUUNQKyBjZXJ0aWZpY2F0ZSBwb2xpY3kuIEtleSBHZW5lcmF0aW9uIGJ5IENTUC4gU29sZSBBdXRob3Jpc2VkIFVzYWdlOiBTdXBwb3J0IG9mIFF1YWxpZmllZCBFbGVjdHJvbmljIFNpZ25hdHVyZS4wKgYIKwYBBQUHAgEWHmh0dHBzOi8vcmVwb3NpdG9yeS5sdXh0cnVzdC5sdTAIBgYEAIswAQEwIgYIKwYBBQUHAQMEFjAUMAgGBgQAjkYBATAIBgYEAI5GAQQwCwYDVR0PBAQDAgZAMB8GA1UdIwQYMBaAFGOPwosDsauO2FNHlh2ZqH32rKh1MDMGA1UdHwQsMCowKKAmoCSGImh0dHA6Ly9jcmwubHV4dHJ1c3QubHUvTFRHUUNBMy5jcmwwEQYDVR0OBAoECED2Gny4nY/ZMA0GCSqGSIb3DQEBCwUAA4ICAQBvdAp4qOITVgjyiZkdUMoQC5HPDvptyJrF+j4aZmCIYbg8UEy5RqurLv5icKUWjp0nYO8Qq4drrMGHbOMlWiVZ6yUiy8oXv62gv/hiSGGrwDKekfZcJ3K9wUT50TaM3sROmY0BzbYqatsDOoHb2BwhNMooFwo+sUZ+5Qt1Lv+FMLKHxeO9rM4ezXPO8Vsfh6d5zddGl29WrxbBZj7bp3cfSBHJa1t6NIIr5+sU9Xu+GvTSXuSSht3kmVU9ofctXetQ8Qq+mxPwPhNTyNu8IaQgQQBnWTMb6PQgtIaWOJak9mpRhvvlH9+sdIjNvGO46BCNykUPu4Mdgi0Zq5rsoCJUp5EpUWrAmdM5yMufMMKXqW8XHqU0KsTGyBcIkoElmhvtCQBBTfE5vh7yOS6hYpzTop9fLTJ+uQJI14DTOu+iVSmw5Oh8AYTPKh5wzKkEWTiq5Z0KiwmmOIxo8T9Ytlhsae/7aO1nC3WxFKaqWAFQx5UPIs4bQ0rRW39n1T6PovJxkKTPEW6TPmYrYjR2DYlsSnIbR9ebHUbRB/v/o9Pvqx6dArlpVuhDWWDjuAT1bW3ej+/jIJGyQtwKqL9fnDcmuUqzoBa9fXJuB1e8m3+tI1H5e9F/JH3kdkPsrV9DMS13+MYIeQJgAK3ofJcuKCKYQ5uUEZaU2CKiR6TzvzzGqQ==");
                LoadCert(Cert, "MIIGlTCCBH2gAwIBAgIDMg6dMA0GCSqGSIb3DQEBCwUAME4xCzAJBgNVBAYTAkxVMRYwFAYDVQQKDA1MdXhUcnVzdCBTLkEuMScwJQYDVQQDDB5MdXhUcnVzdCBHbG9iYWwgUXVhbGlmaWVkIENBIDMwHhcNMTgwMjIwMTI1MjIxWhcNMjEwMjIwMTI1MjIxWjCCAQ0xKzApBgkqhkiG9w0BCQEWHGFkcmlhbi5jcm9pdG9ydUBlYy5ldXJvcGEuZXUxCzAJBgNVBAYTAlJPMQswCQYDVQQHEwJCRTEcMBoGA1UEChMTRXVyb3BlYW4gQ29tbWlzc2lvbjEVMBMGA1UECxMMMDk0OS4zODMuMzQyMSMwIQYDVQQDExpDb25zdGFudGluLUFkcmlhbiBDcm9pdG9ydTERMA8GA1UEBBMIQ3JvaXRvcnUxGjAYBgNVBCoTEUNvbnN0YW50aW4tQWRyaWFuMR0wGwYDVQQFExQxMDMwNDM4NzU0MDEwNjEwMTc0MDEcMBoGA1UEDBMTUHJvZmVzc2lvbmFsIFBlcnNvbjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAKUebuK3GcmFVx01U3T3ex4VNteTsj9Cl0uaRROF8k7t9F48AG0RL1Pu1qwGGcmEz3mP0oV4m/TqkQt0YIkN1DS8aJHrBgWUxoO4F7NUc9EtlOIN0QgT/GXdYm4zUojyMPkW7FcW5OiaJV/LtSBVOw5/gRmaGH5/gdxE37lHq9V9rFKC2erUSbWXQB5uXsxMyzx1tJgV81WHpkn4OCIxFSjZDiYuZdpUZaE56zh8vZS5L22EHwCdUfxVTo5yeK7AHA2nKtXEn80eDb96cAuWuAoOiiJtjU6lx96iJQ99QLi2qhX+Tu+9YxlS5hPpxjBGhWkhgWZaMFE5cmdbeUGRRWUCAwEAAaOCAbkwggG1MB8GA1UdIwQYMBaAFGOPwosDsauO2FNHlh2ZqH32rKh1MIGBBggrBgEFBQcBAwR1MHMwCAYGBACORgEBMAgGBgQAjkYBBDBIBgYEAI5GAQUwPjA8FjZodHRwczovL3d3dy5sdXh0cnVzdC5sdS91cGxvYWQvZGF0YS9yZXBvc2l0b3J5L1BEUy5wZGYTAkVOMBMGBgQAjkYBBjAJBgcEAI5GAQYBMGYGCCsGAQUFBwEBBFowWDAnBggrBgEFBQcwAYYbaHR0cDovL3FjYS5vY3NwLmx1eHRydXN0Lmx1MC0GCCsGAQUFBzAChiFodHRwOi8vY2EubHV4dHJ1c3QubHUvTFRHUUNBMy5jcnQwTgYDVR0gBEcwRTA4BggrgSsBAQoDGjAsMCoGCCsGAQUFBwIBFh5odHRwczovL3JlcG9zaXRvcnkubHV4dHJ1c3QubHUwCQYHBACL7EABAjAzBgNVHR8ELDAqMCigJqAkhiJodHRwOi8vY3JsLmx1eHRydXN0Lmx1L0xUR1FDQTMuY3JsMBEGA1UdDgQKBAhGofvti7EAqjAOBgNVHQ8BAf8EBAMCBkAwDQYJKoZIhvcNAQELBQADggIBAHRVNf1uz9NJu6F3eBbwqlqA1RugR+z9wKuGno/8cF8eCv+iCjf8c3TrWjuJKBoyBlMxEwU8MmBElEMAaSNdWDBQWS8vD0kibHLjz0WfwHJgKZBUhW9W8250PF3yU/Z9kh/dDBLbDvWoqYnzQbBd+4BnnLUH2iQpGF4Cqw0hmclgr0Ld4QJ1h1HuXhjJKt3iQAlmrE75dzZEkmxQzuzY+cQxxu/xRkLUTpScdKDtCiylKW6JBHCFpZaqlGY7vIy1n//LYzd3nWmyRYF26/J6rnkdd/P78BzK72xXoMa0klF4dZfHtMCQw/jbFAM4xB0245pqZeYZYo9fdd2XCqEVSp9DcNTTOI+BwXnuM+xFmr5PTuZ7LPQ/FtJIzJT4KqZRovQ/IgddwJk/sxq/Y73ZIg5qMisBGqQvAwohjYyQ8MC8NI8zlDPLj5+lTcX5ATmxzgpi0XoUsA9sv4tvVEgj4EBUmNi0UWPMYIvsIehx43f9YmW/kjA8Q0ado6DWZh1H9ama/wvq+dZoBEW8zg62RX///CWUtUCj8c6kauFFyCF9ZVgRP4Ec3h/aWP8SPN79pBUHXEpceh3sbl3ReOIS/ZtddB2aCwWtTv9zSdnM0Bb3C4wfDsvc4lsMIRBkB8B+cl60jE1tHCJq8+VDKMKTukJCA0ny/13Ln+tTFU0qoOgr");
                LoadCert(Cert, "MIIGiDCCBXCgAwIBAgIQaED4tIulqHJbg9RoxVfK+jANBgkqhkiG9w0BAQsFADBcMQswCQYDVQQGEwJFUzEoMCYGA1UECgwfRElSRUNDSU9OIEdFTkVSQUwgREUgTEEgUE9MSUNJQTENMAsGA1UECwwERE5JRTEUMBIGA1UEAwwLQUMgRE5JRSAwMDEwHhcNMTgwODI3MTAzNzI3WhcNMjAwODI3MTAzNzI3WjBqMQswCQYDVQQGEwJFUzESMBAGA1UEBRMJMzgxNDQ2NTRNMQ8wDQYDVQQEDAZCVVJHT1MxDjAMBgNVBCoMBU9TQ0FSMSYwJAYDVQQDDB1CVVJHT1MgUEFMT01BUiwgT1NDQVIgKEZJUk1BKTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALw60PnYzRKiVQ9g8XHWpx7Mrx6ET99Q2/XBUgU0V4n9HDme9PTN1VU+0cmHwDvad8iWAiwoz3O77tMF17d1PYvJoMSqKhOYyrvxHiDFeAXnsCr4noENQQpiCbT80pPIW7qX9xLdJL+hpP2SGW2xk7CRJ+wwy9ewhySJVgQ8tH3tEoit3H7eXXYcigN5bUzNUhFkY1J0P1a6SyXX9V8/Kg1SrdWYji3d+Ia1GG0CGKNABmbjlNqb0KiT7Ua/ra25CXutQCDNzj+5noWOjaZ0nPBneyhp/4CXma0W5ugi63W0zr5p99CG3ejOKUMzdGfOmSQVWAmhPn9Q0Q7nzBqE44ECAwEAAaOCAzYwggMyMAwGA1UdEwEB/wQCMAAwHQYDVR0OBBYEFJAT0XlvtTHto3Wxfvn82fLUpZHsMB8GA1UdIwQYMBaAFBqJqMXuj3ZdVXGJ8zs1vaoFAJVvMIGQBggrBgEFBQcBAwSBgzCBgDAIBgYEAI5GAQEwCAYGBACORgEEMBMGBgQAjkYBBjAJBgcEAI5GAQYBMEgGBgQAjkYBBTA+MB0WF2h0dHBzOi8vd3d3LmRuaWUuZXMvcGRzEwJlbjAdFhdodHRwczovL3d3dy5kbmllLmVzL3BkcxMCZXMwCwYGBACORgEDAgEPMF8GCCsGAQUFBwEBBFMwUTAfBggrBgEFBQcwAYYTaHR0cDovL29jc3AuZG5pZS5lczAuBggrBgEFBQcwAoYiaHR0cDovL3d3dy5kbmllLmVzL2NlcnRzL0FDMDAxLmNydDB9BgNVHSAEdjB0MHIGCGCFVAECAgIDMGYwIgYIKwYBBQUHAgEWFmh0dHA6Ly93d3cuZG5pZS5lcy9kcGMwQAYIKwYBBQUHAgIwNAwyRElSRUNDScOTTiBHRU5FUkFMIERFIExBIFBPTElDw41BLCBWQVRFUy1TMjgxNjAxNUgwgfAGCCsGAQUFBwECBIHjMIHgMDICAQEwCwYJYIZIAWUDBAIBBCAwUUYFyZJGyR1D4JgERkESSKZr0r0cbCfKbDtrF6AkRDAyAgEAMAsGCWCGSAFlAwQCAQQgFtIcqpTy1MUjIRV82AcM7DljtnO6JkYYpOYuvQB25iswOgYJYIVUAQICBAIBMAsGCWCGSAFlAwQCAQQgO449boTpr1MEM+n+II5PTew4l85rQC5jf8fVpx6sYHUwOgYJYIVUAQICBAIGMAsGCWCGSAFlAwQCAQQgzFPwjmVxH4i/kytghdWzW+1MuMb3bYpkihr1R1ZB+/UwKAYDVR0JBCEwHzAdBggrBgEFBQcJATERGA8xOTc4MDYyMzEyMDAwMFowQgYIYIVUAQICBAEENjA0MDICAQIwCwYJYIZIAWUDBAIBBCAvRtDJFzmzSfcsNHkxS7x8ondm2dtB/XI0tqyWUl2d3DAOBgNVHQ8BAf8EBAMCBkAwDQYJKoZIhvcNAQELBQADggEBACO4yfrwqFM8qMjN3FUgk4AgMK+lliATakVI7qQyFh5P3hG26rH/x1wCGAWPtkeUImLIxZcRfYwA0Sn7ro2k6y1xEtUo2L0SOf/Lsmpq1d2VQBNjagyHng0fqKECmHRLVeYmKUYdG9F2TesLfk4cAf11UiOaSPNv+wYQdhF60FOJnZeR1oRUWpMml4mVaxPd2Zh8qqp8E3MTTmDC7v1dcWJAHyCCAeOeVjZw50su5kalA7LOGr1K6RhYjO9SOHIF32lBEaMWzl7jNW8AXpexu40now1xWdISG2nngs28l811VaZIFUQTjPP9qvM/loWepvk9xq0buu4XKiBAMhYXezg=");
                LoadCert(Cert, "MIIG7zCCBNegAwIBAgIQEAAAAAAAnuXHXttK9Tyf2zANBgkqhkiG9w0BAQsFADBkMQswCQYDVQQGEwJCRTERMA8GA1UEBxMIQnJ1c3NlbHMxHDAaBgNVBAoTE0NlcnRpcG9zdCBOLlYuL1MuQS4xEzARBgNVBAMTCkNpdGl6ZW4gQ0ExDzANBgNVBAUTBjIwMTgwMzAeFw0xODA2MDEyMjA0MTlaFw0yODA1MzAyMzU5NTlaMHAxCzAJBgNVBAYTAkJFMSMwIQYDVQQDExpQYXRyaWNrIEtyZW1lciAoU2lnbmF0dXJlKTEPMA0GA1UEBBMGS3JlbWVyMRUwEwYDVQQqEwxQYXRyaWNrIEplYW4xFDASBgNVBAUTCzcyMDIwMzI5OTcwMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAr7g7VriDY4as3R4LPOg7uPH5inHzaVMOwFb/8YOW+9IVMHz/V5dJAzeTKvhLG5S4Pk6Kd2E+h18FlRonp70Gv2+ijtkPk7ZQkfez0ycuAbLXiNx2S7fc5GG9LGJafDJgBgTQuQm1aDVLDQ653mqR5tAO+gEf6vs4zRESL3MkYXAUq+S/WocEaGpIheNVAF3iPSkvEe3LvUjF/xXHWF4aMvqGK6kXGseaTcn9hgTbceuW2PAiEr+eDTNczkwGBDFXwzmnGFPMRez3ONk/jIKhha8TylDSfI/MX3ODt0dU3jvJEKPIfUJixBPehxMJMwWxTjFbNu/CK7tJ8qT2i1S4VQIDAQABo4ICjzCCAoswHwYDVR0jBBgwFoAU2TQhPjpCJW3hu7++R0z4Aq3jL1QwcwYIKwYBBQUHAQEEZzBlMDkGCCsGAQUFBzAChi1odHRwOi8vY2VydHMuZWlkLmJlbGdpdW0uYmUvY2l0aXplbjIwMTgwMy5jcnQwKAYIKwYBBQUHMAGGHGh0dHA6Ly9vY3NwLmVpZC5iZWxnaXVtLmJlLzIwggEjBgNVHSAEggEaMIIBFjCCAQcGB2A4DAEBAgEwgfswLAYIKwYBBQUHAgEWIGh0dHA6Ly9yZXBvc2l0b3J5LmVpZC5iZWxnaXVtLmJlMIHKBggrBgEFBQcCAjCBvQyBukdlYnJ1aWsgb25kZXJ3b3JwZW4gYWFuIGFhbnNwcmFrZWxpamtoZWlkc2JlcGVya2luZ2VuLCB6aWUgQ1BTIC0gVXNhZ2Ugc291bWlzIMOgIGRlcyBsaW1pdGF0aW9ucyBkZSByZXNwb25zYWJpbGl0w6ksIHZvaXIgQ1BTIC0gVmVyd2VuZHVuZyB1bnRlcmxpZWd0IEhhZnR1bmdzYmVzY2hyw6Rua3VuZ2VuLCBnZW3DpHNzIENQUzAJBgcEAIvsQAECMDkGA1UdHwQyMDAwLqAsoCqGKGh0dHA6Ly9jcmwuZWlkLmJlbGdpdW0uYmUvZWlkYzIwMTgwMy5jcmwwDgYDVR0PAQH/BAQDAgZAMBMGA1UdJQQMMAoGCCsGAQUFBwMEMGwGCCsGAQUFBwEDBGAwXjAIBgYEAI5GAQEwCAYGBACORgEEMDMGBgQAjkYBBTApMCcWIWh0dHBzOi8vcmVwb3NpdG9yeS5laWQuYmVsZ2l1bS5iZRMCZW4wEwYGBACORgEGMAkGBwQAjkYBBgEwDQYJKoZIhvcNAQELBQADggIBACBY+OLhM7BryzXWklDUh9UK1+cDVboPg+lN1Et1lAEoxV4y9zuXUWLco9t8M5WfDcWFfDxyhatLedku2GurSJ1t8O/knDwLLyoJE1r2Db9VrdG+jtST+j/TmJHAX3yNWjn/9dsjiGQQuTJcce86rlzbGdUqjFTt5mGMm4zy4l/wKy6XiDKiZT8cFcOTevsl+l/vxiLiDnghOwTztVZhmWExeHG9ypqMFYmIucHQ0SFZre8mv3c7Df+VhqV/sY9xLERK3Ffk4l6B5qRPygImXqGzNSWiDISdYeUf4XoZLXJBEP7/36r4mlnP2NWQ+c1ORjesuDAZ8tD/yhMvR4DVG95EScjpTYv1wOmVB2lQrWnEtygZIi60HXfozo8uOekBnqWyDc1kuizZsYRfVNlwhCu7RsOq4zN8gkael0fejuSNtBf2J9A+rc9LQeu6AcdPauWmbxtJV93H46pFptsR8zXo+IJn5m2P9QPZ3mvDkzldNTGLG+ukhN7IF2CCcagt/WoVZLq3qKC35WVcqeoSMEE/XeSrf3/mIJ1OyFQm+tsfhTceOFDXuUgl3E86bR/f8Ur/bapwXpWpFxGIpXLGaJXbzQGSTtyNEYrdENlh71I3OeYdw3xmzU2B3tbaWREOXtj2xjyW2tIv+vvHG6sloR1QkIkGMFfzsT7W5U6ILetv");
                LoadCert(Cert, "MIIG3jCCBMagAwIBAgIUGuqe9pHg6UIaItA5/9FCYe0jS3IwDQYJKoZIhvcNAQELBQAwczELMAkGA1UEBhMCQkUxGTAXBgNVBGEMEE5UUkJFLTA1Mzc2OTgzMTgxIDAeBgNVBAoMF1F1b1ZhZGlzIFRydXN0bGluayBCVkJBMScwJQYDVQQDDB5RdW9WYWRpcyBCZWxnaXVtIElzc3VpbmcgQ0EgRzIwHhcNMTgwMzA3MTYwMTQzWhcNMjEwMzA3MTYxMTAwWjBxMQswCQYDVQQGEwJCRTEUMBIGA1UECwwLSW5mb3JtYXRpY3MxGzAZBgNVBGEMElZBVEJFLTA5NDkuMzgzLjM0MjEcMBoGA1UECgwTRXVyb3BlYW4gQ29tbWlzc2lvbjERMA8GA1UEAwwIRUNfRElHSVQwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCnRky4DfnlZEM8p9TbPr2Rw4FiMVKNEBG1PMymxuvpRJOUFYpMt0fksGm6sQui2mCNdyOJV6BSXiwZktKYCQUhzizrrsV5sja8r2NN/vJEvs+x9TsG6l6Sq1XK+RfU3D8UNvHtcklrcPdr0LWdATOm4SDwLNidKF4HunHFTo3fkRlGh7grrt/WCPNXqEZiPtWA7AoGEK+VVYwVU8PopoL9gg1acSZHoCKgh3tTVziX15fvn/DiP3TAQGITVVY/66UFZy15pcdMSzMiumP/etNEQm9a6yz9nXVTXfZdR0dHeu2jlhr5ATZBirgkUrxqWkUdoq8H6dNcAaYFfUglnxmbAgMBAAGjggJqMIICZjB3BggrBgEFBQcBAQRrMGkwOAYIKwYBBQUHMAKGLGh0dHA6Ly90cnVzdC5xdW92YWRpc2dsb2JhbC5jb20vcXZiZWNhZzIuY3J0MC0GCCsGAQUFBzABhiFodHRwOi8vdXcub2NzcC5xdW92YWRpc2dsb2JhbC5jb20wHQYDVR0OBBYEFM8doj2/7+PpPvEU6kOk0Dty0hTzMB8GA1UdIwQYMBaAFIfJvDGXEnpzu37APUVRtAEllVGrMFoGA1UdIARTMFEwRAYKKwYBBAG+WAGDEDA2MDQGCCsGAQUFBwIBFihodHRwOi8vd3d3LnF1b3ZhZGlzZ2xvYmFsLmNvbS9yZXBvc2l0b3J5MAkGBwQAi+xAAQMwOwYDVR0fBDQwMjAwoC6gLIYqaHR0cDovL2NybC5xdW92YWRpc2dsb2JhbC5jb20vcXZiZWNhZzIuY3JsMA4GA1UdDwEB/wQEAwIGwDApBgNVHSUEIjAgBggrBgEFBQcDAgYIKwYBBQUHAwQGCisGAQQBgjcKAwwwEwYKKoZIhvcvAQEJAgQFMAMCAQEwNAYKKoZIhvcvAQEJAQQmMCQCAQGGH2h0dHA6Ly90cy5xdW92YWRpc2dsb2JhbC5jb20vYmUwgYsGCCsGAQUFBwEDBH8wfTAVBggrBgEFBQcLAjAJBgcEAIvsSQECMAgGBgQAjkYBATAIBgYEAI5GAQQwEwYGBACORgEGMAkGBwQAjkYBBgIwOwYGBACORgEFMDEwLxYpaHR0cHM6Ly93d3cucXVvdmFkaXNnbG9iYWwuY29tL3JlcG9zaXRvcnkTAmVuMA0GCSqGSIb3DQEBCwUAA4ICAQADskuxFuqHe4hUCFe41oYX+7NP+MBPqtpyNbi1S4TIyVvXL1xxF1pa/qJmFnpJ7aui4DXqjU0VkLpDV6vO0SQEFNcrnVCU8bG/31k2DLgssDo0d1jCmGWK+8C5GCrZlU7dyaeaMZY2bj+OJ85Ab7jYFFTuT8J53xUR8SMb+kn0qLsuQAzII4tYW4rG1cqwHreGjSzMDCWwgMRyAM6L8g9VmXH/BBb6p6vD6uwnKiQQy45qieBTIrjo1tkDVJRm1OYxT4hYxR+3qAL9PMNuA1CqZJ7FDnQ0zm3Ojd936JFGA/YBdnoRDRR+W5Pua2uwGp9ESVsiDAcFRmg0Ol/j8JrH3KnZCfNSbKbiizFZDLsROZnC4mqROdFZxnl2HDqKGl8Hp+LfJS8dgOkJYNuAJPtk4gtsbUvEmO0zC4u4BN5J2vpvrcd9QERRadNFsfkQIxKqvE7/SehvlFPeQJP7iQ+jNftafu7LOQMe4KyrT6HR/hRb2jwqE4zpytYQ3uKQdYwif+PlKdbDn9jOiWBJ50miecTCh6oAvDjsONLMhKLQm7cn7P7s8S/uadkcHJ07T/BjMqak2JQYruREK3K3A8y7NM4pSydW+S/Iq5AzNWmwUSlfiVXOAMJEktjiPA6z9RZaDHoPA9ybzRLl2WL9xHQVfdiKzUJl1hTDp4qApm6VRQ==");
                LoadCert(Cert, "MIIG3TCCBMWgAwIBAgIUWXcucAZpt2afsBLFzdE8OigaCREwDQYJKoZIhvcNAQELBQAwczELMAkGA1UEBhMCQkUxGTAXBgNVBGEMEE5UUkJFLTA1Mzc2OTgzMTgxIDAeBgNVBAoMF1F1b1ZhZGlzIFRydXN0bGluayBCVkJBMScwJQYDVQQDDB5RdW9WYWRpcyBCZWxnaXVtIElzc3VpbmcgQ0EgRzIwHhcNMTgwMzA3MTYwMDQzWhcNMjEwMzA3MTYxMDAwWjBwMQswCQYDVQQGEwJCRTETMBEGA1UECwwKREcgQ09OTkVDVDEbMBkGA1UEYQwSVkFUQkUtMDk0OS4zODMuMzQyMRwwGgYDVQQKDBNFdXJvcGVhbiBDb21taXNzaW9uMREwDwYDVQQDDAhFQ19DTkVDVDCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAOjmsZD+GhI/ySvgMNd6OTqzIeOWQzCzDDW1LS5zx70hR+LOLaqIxQPpv8chiZOJgMEHpmmzjsvsDc42BvsX6Coz4GG4w80RtdMJXvaUqY6pvvo8zXAkqsHB/QgQSW3udTUIgLTy58pRwO8aFY77uvGsc3xpIZPQX0YMebiuyKeplXlmxwTOwHKbO3v0bNisIp7oU4mxgxQWdxuq4Ot6tYYp5wb6muc+sVyLH/5XGayXdeLzuCWsHyh60KhyLVtZftETFFwpZVYSkliMHc2DlMb/Y5EuIcQtHrzS3D4xnyT+LB0xvGaLaaTayCxL91bjL/d4H5G9UcChsqopdfZu4nsCAwEAAaOCAmowggJmMHcGCCsGAQUFBwEBBGswaTA4BggrBgEFBQcwAoYsaHR0cDovL3RydXN0LnF1b3ZhZGlzZ2xvYmFsLmNvbS9xdmJlY2FnMi5jcnQwLQYIKwYBBQUHMAGGIWh0dHA6Ly91dy5vY3NwLnF1b3ZhZGlzZ2xvYmFsLmNvbTAdBgNVHQ4EFgQU6BH8Rr4jtI8 + 97HXeN8Jl7jsRSQwHwYDVR0jBBgwFoAUh8m8MZcSenO7fsA9RVG0ASWVUaswWgYDVR0gBFMwUTBEBgorBgEEAb5YAYMQMDYwNAYIKwYBBQUHAgEWKGh0dHA6Ly93d3cucXVvdmFkaXNnbG9iYWwuY29tL3JlcG9zaXRvcnkwCQYHBACL7EABAzA7BgNVHR8ENDAyMDCgLqAshipodHRwOi8vY3JsLnF1b3ZhZGlzZ2xvYmFsLmNvbS9xdmJlY2FnMi5jcmwwDgYDVR0PAQH/BAQDAgbAMCkGA1UdJQQiMCAGCCsGAQUFBwMCBggrBgEFBQcDBAYKKwYBBAGCNwoDDDATBgoqhkiG9y8BAQkCBAUwAwIBATA0BgoqhkiG9y8BAQkBBCYwJAIBAYYfaHR0cDovL3RzLnF1b3ZhZGlzZ2xvYmFsLmNvbS9iZTCBiwYIKwYBBQUHAQMEfzB9MBUGCCsGAQUFBwsCMAkGBwQAi+xJAQIwCAYGBACORgEBMAgGBgQAjkYBBDATBgYEAI5GAQYwCQYHBACORgEGAjA7BgYEAI5GAQUwMTAvFilodHRwczovL3d3dy5xdW92YWRpc2dsb2JhbC5jb20vcmVwb3NpdG9yeRMCZW4wDQYJKoZIhvcNAQELBQADggIBAAfBVbR7SDdFccrLCXUTIpl5iu5bf7HcCZw1+xqaQ0cUHfYzZ51Nd51t40G856SuxjNHgt7G+8NmXwQvr01Zil4MJSxTbrNU8RaIjz2CvbvupuNXcLh3x6sCKmVk/p4EtY1pDMGYdEVDqUhoCgY5SnPQPDNIIOspRzWqv/Oc9dNcC7i9Aokp6IdNFc7PYy5CUI//+aPtlHG0zc56VuovGnxtkVSigPKKvRugyhjWaUBULZVVaW+7ebJRRlIRj9ssK0D+WGIGnZAIKceXU1W7UErxz0fFNlAn0KqsZ59BJCrzwAFuxe9OtwGrRsy6QGVbsQQFX/MN1PvXejzJI2nu7WlQ+dgUyuEXWNcTmSe+/S6iSNPpfe6K2YqcmSknsMzS+uyI8Fc0x+g0gkbvKKBpN7qkGY0rlGUhuZSd34w/QZjhgb2880ETRoWpmOlHRUBkJR3oC+arCNTrhIW6G/uPK15gCZU8VmKZc1g0VnhjFq33ryUu5GvQJReYXWQIIsTh4k88vWj1T+quxcXFuquJvfVcx/idXtkFTGSxRjV/0lD0akoMw4iQfbz01NSv2xoCROmGyL4RW566zuBlgU9oV734Fr0VYfwMafmGuBUG/B0EV2Rsc7/F2vUQkuakNoPjm6Ept3YIu7WY22lGwnAMN/Gq0xyQvrHrqA1n+XuKB/hq");
            }
            finally
            {
                // The temporary certificate object is freed once all entries are loaded, even when
                // a load throws.
                object CertObj = Cert;
                SBUtils.__Global.FreeAndNil(ref CertObj);
            }
        }
        return FEULOTLCerts;
    }

    /// <summary>
    /// Rebuilds the combined retrieve log only when it is empty and at least one item exists,
    /// copying current, then pivot, then outdated item logs in that order.
    /// </summary>
    private TElStringList GetRetrieveLog()
    {
        // The empty check happens before the lock is taken; the cache is cleared again when
        // DownloadTSL starts a new download.
        if (FRetrieveLog.Count == 0 && (FItems.Count > 0 || FPivotItems.Count > 0 || FOutdatedItems.Count > 0))
        {
            FSynchronizer.WaitToRead();
            try
            {
                for (int i = 0; i <= FItems.Count - 1; i++)
                    __Global.CopyStringListTo((FItems[i] as TElTSLManagerItem).RetrieveLog, FRetrieveLog);
                for (int i = 0; i <= FPivotItems.Count - 1; i++)
                    __Global.CopyStringListTo((FPivotItems[i] as TElTSLManagerItem).RetrieveLog, FRetrieveLog);
                for (int i = 0; i <= FOutdatedItems.Count - 1; i++)
                    __Global.CopyStringListTo((FOutdatedItems[i] as TElTSLManagerItem).RetrieveLog, FRetrieveLog);
            }
            finally
            {
                FSynchronizer.Done();
            }
        }
        return FRetrieveLog;
    }

    /// <summary>
    /// Rebuilds the combined validation log in the same order as the retrieve log, but only when
    /// there is at least one current item.
    /// </summary>
    private TElStringList GetValidationLog()
    {
        if (FValidationLog.Count == 0 && FItems.Count > 0)
        {
            FSynchronizer.WaitToRead();
            try
            {
                for (int i = 0; i <= FItems.Count - 1; i++)
                    __Global.CopyStringListTo((FItems[i] as TElTSLManagerItem).ValidationLog, FValidationLog);
                for (int i = 0; i <= FPivotItems.Count - 1; i++)
                    __Global.CopyStringListTo((FPivotItems[i] as TElTSLManagerItem).ValidationLog, FValidationLog);
                for (int i = 0; i <= FOutdatedItems.Count - 1; i++)
                    __Global.CopyStringListTo((FOutdatedItems[i] as TElTSLManagerItem).ValidationLog, FValidationLog);
            }
            finally
            {
                FSynchronizer.Done();
            }
        }
        return FValidationLog;
    }

    /// <summary>
    /// Loads one list by URL and, once it is trusted, follows its pointers to other lists.
    /// CustomTSL marks lists the caller supplied, which skip the EU LOTL checks.
    /// ForceSignerCertValidation makes a custom list's own signer certificate validated.
    /// </summary>
    private void InternalPreloadTSL(string URL, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, bool CustomTSL, bool PreloadOtherTSLs, bool ForceSignerCertValidation)
    {
        // A null or empty URL, such as a pointer with no location, is ignored.
        if (string.IsNullOrEmpty(URL))
            return;
        TElTSLManagerItem Item = null;
        try
        {
            FSynchronizer.WaitToWrite();
            try
            {
                // Reuses an existing current item for the same URL so a list is not downloaded
                // twice.
                Item = GetItemByURL(URL);
                if (Item != null)
                {
                    // A list first loaded as custom and later reached as a default list loses its
                    // custom flag, so the EU LOTL checks then apply to it.
                    if (!CustomTSL)
                        Item.CustomTSL = false;
                    // An already trusted item needs no work; this return leaves the whole method,
                    // so its pointers are not walked again, which also ends cycles between lists
                    // that point at each other.
                    if (Item.State == 7)
                        return;
                }
                else
                {
                    // New items start in State 0 and are added before loading, so a failed
                    // download still leaves the item and its log in the list.
                    Item = new TElTSLManagerItem(URL, CustomTSL);
                    FItems.Add(Item);
                }
                // Any exception from loading, including ones DownloadTSL or ValidateTSL rethrow,
                // is caught below and reported, so preloading never throws to the caller.
                InternalPreloadTSLItem(Item, AHTTPClient, ACertValidator, CustomTSL, ForceSignerCertValidation);
            }
            finally
            {
                FSynchronizer.Done();
            }
        }
        catch (Exception E)
        {
            // Every failure here is reported with error code 0 and only the message text.
            DoError(0, E.Message);
        }
        // Pointers are followed only from items that reached State 7; a list still at 5 or 6 does
        // not pull in the lists it points to.
        if (Item != null && Item.State == 7 && PreloadOtherTSLs)
            for (int i = 0; i <= Item.TSL.SchemeInformation.PointersToOtherTSL.Count - 1; i++)
            {
                TElTSLOtherTSLPointer Pointer = Item.TSL.SchemeInformation.PointersToOtherTSL[i];
                // Pointers whose MIME type is PDF are skipped, and each followed pointer is loaded
                // with PreloadOtherTSLs true so the walk continues through all trusted lists it
                // reaches.
                if (Pointer.AdditionalInformation.GetMimeType() != "application/pdf")
                    InternalPreloadTSL(Pointer.TSLLocation, AHTTPClient, ACertValidator, CustomTSL, true, ForceSignerCertValidation);
            }
    }

    /// <summary>
    /// Drives one item through download and validation, falling back to the manager's own client
    /// and validator when none are passed.
    /// </summary>
    private void InternalPreloadTSLItem(TElTSLManagerItem Item, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, bool CustomTSL, bool ForceSignerCertValidation)
    {
        if (Item == null)
            return;
        if (AHTTPClient == null)
            AHTTPClient = HTTPClient;
        if (ACertValidator == null)
            ACertValidator = CertificateValidator;
        // Only a State 0 item is downloaded; items left at 1 or 2 by a failed attempt stay there
        // until UpdateTSLs resets them.
        if (Item.State == 0)
            DownloadTSL(Item, AHTTPClient);
        // State 4 needs the signature check; State 5 has a valid signature but an unresolved
        // signer. Both go on to ValidateTSL.
        if ((Item.State == 4) || (Item.State == 5))
        {
            // The signer certificate is always validated for non-custom lists, and for custom
            // lists when forced.
            bool VerifyXBorder = ForceSignerCertValidation || !CustomTSL;
            // For a custom list, any pointer to a list not yet among the current items also forces
            // signer validation. For example, a custom list whose two pointers are both loaded
            // keeps VerifyXBorder false and can stay at State 5.
            if (!VerifyXBorder)
                for (int i = 0; i <= Item.TSL.SchemeInformation.PointersToOtherTSL.Count - 1; i++)
                    if (GetItemByURL(Item.TSL.SchemeInformation.PointersToOtherTSL[i].TSLLocation) == null)
                    {
                        VerifyXBorder = true;
                        break;
                    }
            ValidateTSL(Item, AHTTPClient, ACertValidator, VerifyXBorder);
        }
    }

    /// <summary>
    /// Fetches and parses one list: State 0 becomes 1 on start, 2 after a full download, 3 once the
    /// XML parses and 4 once the TSL parses. A failure stops at the state reached so far.
    /// </summary>
    private void DownloadTSL(TElTSLManagerItem Item, TElHTTPSClient AHTTPClient)
    {
        if (Item == null || AHTTPClient == null)
            return;
        // This guard means only a State 0 item is fetched, so a caller has to reset the state to
        // retry.
        if (Item.State != 0)
            return;
        // The combined logs are cleared so that their next read rebuilds them with this item's new
        // entries.
        FRetrieveLog.Clear();
        FValidationLog.Clear();
        Item.RetrieveLog.Clear();
        Item.ValidationLog.Clear();
        // State 1 marks the download as started; non-200 responses and fetch exceptions leave the
        // item here.
        Item.State = 1;
        MemoryStream Data = new MemoryStream();
        try
        {
            // The client writes the response body into this stream, which is detached in the
            // finally block below.
            AHTTPClient.OutputStream = Data;
            Item.RetrieveLog.Add("Retrieving TSL from " + Item.URL);
            int Result = 0;
            bool PartialData = false;
            Exception E;
            try
            {
                Result = AHTTPClient.Get(Item.URL);
            }
            catch (Exception e1)
            {
                E = e1;
                DoError(E);
                Item.RetrieveLog.Add(FormatException(E, "Failed to retrieve TSL"));
                // An exception with error code 10054 still counts as a usable partial download if
                // the server had already answered 200 with some body; any other exception goes to
                // DefaultExceptionHandler, which decides between rethrowing and returning.
                if ((E as ESecureBlackboxError) != null && (E as ESecureBlackboxError).ErrorCode == 10054 && AHTTPClient.ServerStatusCode == 200 && Data.Length > 0L)
                {
                    PartialData = true;
                    Result = AHTTPClient.ServerStatusCode;
                }
                else
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                    else
                    return;
            }
            // Besides the HTTP error event, the generic error event also fires, with code 0.
            if (Result != 200)
            {
                DoHTTPError(Result);
                DoError(0, "Failed to retrieve TSL from: " + Item.URL);
                Item.RetrieveLog.Add("Failed to retrieve TSL, HTTP error code: " + SBStrUtils.__Global.IntToStr(Result));
                return;
            }
            // A partial download is still parsed but does not set State 2, so the item moves from
            // 1 straight to 3 if the parse succeeds.
            if (PartialData)
                Item.RetrieveLog.Add("Partial data received, data size: " + SBStrUtils.__Global.IntToStr(Data.Length));
            else
            {
                Item.RetrieveLog.Add("TSL retrieved successfully, data size: " + SBStrUtils.__Global.IntToStr(Data.Length));
                Item.State = 2;
            }
            try
            {
                // The stream is rewound because the HTTP client left its position at the end of
                // the written data.
                Data.Position = 0;
                Item.XMLDocument.LoadFromStream(Data);
            }
            catch (Exception e2)
            {
                E = e2;
                DoError(E);
                Item.RetrieveLog.Add(FormatException(E, "Failed to parse XML document"));
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                else
                    return;
            }
            Item.RetrieveLog.Add("XML document parsed successfully");
            // State 3 means the XML loaded but the TSL structure has not been read; a TSL parse
            // failure leaves the item here.
            Item.State = 3;
            try
            {
                Item.TSL.LoadFromXML(Item.XMLDocument);
            }
            catch (Exception e3)
            {
                E = e3;
                DoError(E);
                Item.RetrieveLog.Add(FormatException(E, "Failed to parse TSL"));
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                else
                    return;
            }
            Item.RetrieveLog.Add("TSL parsed successfully");
            // State 4 marks a parsed TSL ready for ValidateTSL.
            Item.State = 4;
        }
        finally
        {
            // The stream is freed and detached from the client so the client, which may be shared,
            // holds no reference to it.
            object DataObj = Data;
            SBUtils.__Global.FreeAndNil(ref DataObj);
            AHTTPClient.OutputStream = null;
        }
    }

    /// <summary>
    /// Advances an item through the trust checks. State 4 goes to 5 on a good XAdES signature with
    /// a signer certificate. A non-custom State 5 item goes to 7 if its signer is an accepted LOTL
    /// certificate or is listed for it in the trusted LOTL, and to 6 if not. A custom State 5 item
    /// has its signer validated only when ValidateSigningCertificate is true.
    /// </summary>
    private void ValidateTSL(TElTSLManagerItem Item, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, bool ValidateSigningCertificate)
    {
        int i;
        int tmp = 0;
        if (Item == null)
            return;

        // Each early return in this block leaves the item at State 4 with the reason logged.
        if (Item.State == 4)
        {
            Item.ValidationLog.Clear();
            Item.ValidationLog.Add("Validating TSL from " + Item.URL);
            if (Item.TSL.XMLSignature == null)
            {
                Item.ValidationLog.Add("TSL does not contain a signature");
                return;
            }
            if (!(Item.TSL.XMLSignature.XAdESProcessor is TElXAdESVerifier))
            {
                Item.ValidationLog.Add("TSL does not contain a XAdES signature");
                return;
            }
            TSBTSLXMLSignatureValidationStatus SignatureStatus;
            try
            {
                SignatureStatus = Item.TSL.XMLSignature.Validate();
            }
            catch (Exception tmpException)
            {
                Exception E = tmpException;
                DoError(E);
                Item.ValidationLog.Add(FormatException(E, "Failed to validate TSL signature"));
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                else
                    return;
            }
            // Any status other than OK stops here without an exception.
            if (SignatureStatus != TSBTSLXMLSignatureValidationStatus.tsxsvsOK)
            {
                Item.ValidationLog.Add("TSL contain an invalid signature");
                return;
            }
            if (Item.TSL.XMLSignature.SignerCertificate == null)
            {
                Item.ValidationLog.Add("No signing certificate");
                return;
            }
            Item.ValidationLog.Add("TSL signature validated successfully");
            // State 5 means the signature itself is valid; whether its signer is trusted is
            // decided below.
            Item.State = 5;
        }

        // For non-custom items every path in this block returns, so the code after it only ever
        // runs for custom items.
        if (Item.State == 5 && !Item.CustomTSL)
        {
            if (Item.TSL.SchemeInformation.TSLType == "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUlistofthelists")
            {
                // Reading EULOTLCertificates creates FEULOTLCerts on first use, so this check must
                // run before the direct uses of FEULOTLCerts below.
                if (EULOTLCertificates.Contains(Item.TSL.XMLSignature.SignerCertificate))
                {
                    Item.State = 7;
                    Item.ValidationLog.Add("Signing certificate is EU LOTL certificate");
                    // Once the LOTL is trusted, certificates listed for its EU-territory pointers
                    // join the accepted LOTL signer set, so a later LOTL signed with one of them
                    // is also accepted.
                    for (i = 0; i <= Item.TSL.SchemeInformation.PointersToOtherTSL.Count - 1; i++)
                    {
                        TElTSLOtherTSLPointer otherTSL = Item.TSL.SchemeInformation.PointersToOtherTSL[i];
                        if (otherTSL.AdditionalInformation.GetMimeType() == "application/pdf")
                            continue;
                        // Only pointers whose territory is EU contribute; pointers for other
                        // territories are used for country lookups only.
                        if (otherTSL.AdditionalInformation.GetSchemeTerritory() == "EU")
                        {
                            for (int j = 0; j <= otherTSL.ServiceDigitalIdentities.Count - 1; j++)
                            {
                                for (int l = 0; l <= otherTSL.ServiceDigitalIdentities[j].Count - 1; l++)
                                {
                                    TElX509Certificate cert = otherTSL.ServiceDigitalIdentities[j][l].X509Certificate;
                                    // Duplicates are skipped with Contains, so repeated
                                    // validations do not grow the store.
                                    if (cert != null && !FEULOTLCerts.Contains(cert))
                                    {
                                        FEULOTLCerts.Add(cert, true);
                                    }
                                }
                            }
                        }
                    }
                    return;
                }
                else
                {
                    // The LOTL's signer is not yet accepted, so the XML documents listed as scheme
                    // information URIs are fetched as pivot lists, which may widen the accepted
                    // set when they validate.
                    bool newPivotItems = false;
                    for (i = 0; i <= Item.TSL.SchemeInformation.SchemeInformationURI.Count - 1; i++)
                    {
                        string url = Item.TSL.SchemeInformation.SchemeInformationURI[i].URI;
                        // The scan stops at the first URI not ending in ".xml"; URIs after it are
                        // not checked even if they are XML.
                        if (!SBStrUtils.__Global.StringEndsWith(url, ".xml"))
                            break;
                        TElTSLManagerItem tmpItem = GetPivotItemByURL(url);
                        // Each pivot URL is fetched only once; its preload runs with CustomTSL and
                        // ForceSignerCertValidation false, so it goes through this same LOTL path.
                        if (tmpItem == null)
                        {
                            tmpItem = new TElTSLManagerItem(url, false);
                            FPivotItems.Add(tmpItem);
                            InternalPreloadTSLItem(tmpItem, AHTTPClient, ACertValidator, false, false);
                            newPivotItems = true;
                        }
                    }
                    // When new pivots were added, every pivot at 5 or 6 and then this item are
                    // checked again, because a pivot that reached 7 may have added the certificate
                    // this item needs. The recursion ends once no pivot URL is new.
                    if (newPivotItems)
                    {
                        for (i = 0; i <= FPivotItems.Count - 1; i++)
                        {
                            TElTSLManagerItem pivotItem = FPivotItems[i] as TElTSLManagerItem;
                            // Resetting 6 to 5 gives a previously rejected pivot another check
                            // against the certificates added since.
                            if (pivotItem.State == 6)
                                pivotItem.State = 5;
                            if (pivotItem.State == 5)
                                ValidateTSL(pivotItem, AHTTPClient, ACertValidator, ValidateSigningCertificate);
                        }
                        // With no new pivots, a LOTL item falls through and ends at State 6 below,
                        // since it fails the generic type check.
                        if (Item.State == 6)
                            Item.State = 5;
                        if (Item.State == 5)
                            ValidateTSL(Item, AHTTPClient, ACertValidator, ValidateSigningCertificate);
                        return;
                    }
                }
            }
            // A generic national list is trusted when the trusted LOTL has a pointer to exactly
            // this item's URL and one of that pointer's service digital identity certificates
            // equals the list's signer.
            if (Item.TSL.SchemeInformation.TSLType == "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUgeneric")
            {
                TElTSLManagerItem lotl = GetEULOTLItem();
                // The LOTL itself must be trusted and not custom, so a national list loaded before
                // its LOTL stays at 6 until checked again.
                if (lotl != null && lotl.State == 7 && !lotl.CustomTSL)
                {
                    for (int i1 = 0; i1 <= lotl.TSL.SchemeInformation.PointersToOtherTSL.Count - 1; i1++)
                    {
                        TElTSLOtherTSLPointer otherTSL = lotl.TSL.SchemeInformation.PointersToOtherTSL[i1];
                        // URL comparison is exact, so a national list loaded from a different
                        // address than the LOTL pointer does not match.
                        if (otherTSL.TSLLocation == Item.URL)
                        {
                            for (int j = 0; j <= otherTSL.ServiceDigitalIdentities.Count - 1; j++)
                            {
                                for (int l = 0; l <= otherTSL.ServiceDigitalIdentities[j].Count - 1; l++)
                                {
                                    TElX509Certificate otherTSLSigner = otherTSL.ServiceDigitalIdentities[j][l].X509Certificate;
                                    if (otherTSLSigner != null && otherTSLSigner.Equals(Item.TSL.XMLSignature.SignerCertificate))
                                    {
                                        Item.State = 7;
                                        Item.ValidationLog.Add("Signing certificate found in the EU LOTL");
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // State 6 marks a list whose signer was not found; GetQualifiedStatusEx skips it.
            Item.State = 6;
            Item.ValidationLog.Add("Signing certificate not found in the EU LOTL");
            return;
        }

        // Without signer validation a custom item stays at State 5; GetQualifiedStatusEx later
        // calls this with true when a matching service is found in it.
        if (!ValidateSigningCertificate)
            return;
        if (Item.State == 5)
        {
            // State 6 is set before validating, so an exception or a bad result leaves the item at
            // 6; only XAVGood moves it to 7.
            Item.State = 6;
            Item.ValidationLog.Add("Validating signing certificate");

            TElXAdESVerifier xadesVerifier = Item.TSL.XMLSignature.XAdESProcessor as TElXAdESVerifier;

            // The item's handler is attached to the verifier before the validator is assigned and
            // the certificate is checked.
            xadesVerifier.OnAfterCertificateValidate += Item.HandleXAdESAfterCertificateValidateEvent;
            xadesVerifier.CertificateValidator = ACertValidator;
            TSBXAdESValidity Validity;
            try
            {
                // Validation failures arrive as a non-good validity value; only exceptions go
                // through DefaultExceptionHandler.
                Validity = xadesVerifier.Validate(null, true, false, ref tmp);
            }
            catch (Exception tmpException)
            {
                Exception E = tmpException;
                DoError(E);
                Item.ValidationLog.Add(FormatException(E, "Failed to validate signing certificate"));
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                else
                    return;
            }
            if (Validity == TSBXAdESValidity.XAVGood)
            {
                Item.State = 7;
                Item.ValidationLog.Add("Signing certificate is valid");
            }
            else
            {
                Item.ValidationLog.Add("Signing certificate is invalid");
            }
        }
    }

    /// <summary>
    /// Creates an owned validator on first read when none was assigned and marks it for freeing
    /// later.
    /// </summary>
    private TElX509CertificateValidator GetCertificateValidator()
    {
        if (FCertificateValidator == null)
        {
            FOwnCertificateValidator = true;
            FCertificateValidator = new TElX509CertificateValidator();
        }
        return FCertificateValidator;
    }

    /// <summary>
    /// Creates an owned HTTP client on first read when none was assigned and marks it for freeing
    /// later.
    /// </summary>
    private TElHTTPSClient GetHTTPClient()
    {
        if (FHTTPClient == null)
        {
            FOwnHTTPClient = true;
            FHTTPClient = new TElHTTPSClient();
        }
        return FHTTPClient;
    }

    /// <summary>
    /// Frees the old validator only if this object created it; a validator the caller supplied is
    /// only dropped, not freed.
    /// </summary>
    private void SetCertificateValidator(TElX509CertificateValidator Value)
    {
        if (FCertificateValidator != Value)
        {
            // Ownership is cleared here, so a validator assigned from outside is never freed by
            // this object.
            if (FOwnCertificateValidator)
            {
                object tmp = FCertificateValidator;
                SBUtils.__Global.FreeAndNil(ref tmp);
                FCertificateValidator = (TElX509CertificateValidator)tmp;
                FOwnCertificateValidator = false;
            }
            FCertificateValidator = Value;
        }
    }

    /// <summary>
    /// Same ownership rule as SetCertificateValidator, applied to the HTTP client.
    /// </summary>
    private void SetHTTPClient(TElHTTPSClient Value)
    {
        if (FHTTPClient != Value)
        {
            if (FOwnHTTPClient)
            {
                object tmp = FHTTPClient;
                SBUtils.__Global.FreeAndNil(ref tmp);
                FHTTPClient = (TElHTTPSClient)tmp;
                FOwnHTTPClient = false;
            }
            FHTTPClient = Value;
        }
    }

    /// <summary>
    /// Counts only the current items; pivot and outdated items are not included.
    /// </summary>
    protected int GetCount()
    {
        int Result = FItems.Count;
        return Result;
    }

    /// <summary>
    /// Valid indexes run from 0 to Count - 1; any other index throws EElTSLError carrying the
    /// index.
    /// </summary>
    protected TElTSLManagerItem GetItem(int Index)
    {
        TElTSLManagerItem Result;
        if (Index >= 0 && Index < Count)
            Result = FItems[Index] as TElTSLManagerItem;
        else
            throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
        return Result;
    }

    /// <summary>
    /// AOwner is not used; the lists, lock and logs are created empty, and the helpers and
    /// certificate store are created on first use.
    /// </summary>
    public TElTrustedListManager(TSBComponentBase AOwner)
    {
        FItems = new ArrayList();
        FOutdatedItems = new ArrayList();
        FPivotItems = new ArrayList();
        FSynchronizer = new TElSharedResource();
        FRetrieveLog = new TElStringList();
        FValidationLog = new TElStringList();
        FEULOTLCerts = null;
        FCertificateValidator = null;
        FHTTPClient = null;
        FOwnCertificateValidator = false;
        FOwnHTTPClient = false;
    }

    /// <summary>
    /// Same as the owner constructor with no owner.
    /// </summary>
    public TElTrustedListManager()
            : this(null)
    {
    }

    /// <summary>
    /// Frees only the helpers this object created, then all items, the lists, the lock, the logs
    /// and the certificate store, in that order.
    /// </summary>
    public override void Destroy()
    {
        object tmp;
        if (FOwnCertificateValidator)
        {
            tmp = FCertificateValidator;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCertificateValidator = (TElX509CertificateValidator)tmp;
            FOwnCertificateValidator = false;
        }
        if (FOwnHTTPClient)
        {
            tmp = FHTTPClient;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FHTTPClient = (TElHTTPSClient)tmp;
            FOwnHTTPClient = false;
        }
        // Both helper references are dropped even when they came from outside and were not freed.
        FCertificateValidator = null;
        FHTTPClient = null;
        // Items are freed before their lists and before the lock that ClearAllItems uses.
        ClearAllItems();
        tmp = FItems;
        SBUtils.__Global.FreeAndNil(ref tmp);
        FItems = (ArrayList)tmp;
        tmp = FOutdatedItems;
        SBUtils.__Global.FreeAndNil(ref tmp);
        FOutdatedItems = (ArrayList)tmp;
        tmp = FPivotItems;
        SBUtils.__Global.FreeAndNil(ref tmp);
        FPivotItems = (ArrayList)tmp;
        tmp = FSynchronizer;
        SBUtils.__Global.FreeAndNil(ref tmp);
        FSynchronizer = (TElSharedResource)tmp;
        tmp = FRetrieveLog;
        SBUtils.__Global.FreeAndNil(ref tmp);
        FRetrieveLog = (TElStringList)tmp;
        tmp = FValidationLog;
        SBUtils.__Global.FreeAndNil(ref tmp);
        FValidationLog = (TElStringList)tmp;
        tmp = FEULOTLCerts;
        SBUtils.__Global.FreeAndNil(ref tmp);
        FEULOTLCerts = (TElCustomCertStorage)tmp;
        base.Destroy();
    }

    /// <summary>
    /// Drops every item and log, and frees the accepted LOTL certificate store, so the next read
    /// rebuilds it from the embedded certificates only and loses those learned from a trusted LOTL.
    /// </summary>
    public void Clear()
    {
        FSynchronizer.WaitToWrite();
        try
        {
            ClearAllItems();
            FRetrieveLog.Clear();
            FValidationLog.Clear();
            object tmp = FEULOTLCerts;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FEULOTLCerts = (TElCustomCertStorage)tmp;
        }
        finally
        {
            FSynchronizer.Done();
        }
    }

    /// <summary>
    /// Loads the EU LOTL as a non-custom list and follows its pointers to every trusted national
    /// list, using the manager's own client and validator.
    /// </summary>
    public void PreloadDefaultTSLs()
    {
        InternalPreloadTSL("https://ec.europa.eu/tools/lotl/eu-lotl.xml", null, null, false, true, false);
    }

    /// <summary>
    /// Same as the overload above with caller-supplied helpers; null helpers fall back to the
    /// manager's own.
    /// </summary>
    public void PreloadDefaultTSLs(TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, bool ForceSignerCertValidation)
    {
        InternalPreloadTSL("https://ec.europa.eu/tools/lotl/eu-lotl.xml", AHTTPClient, ACertValidator, false, true, ForceSignerCertValidation);
    }

    /// <summary>
    /// Loads a caller-chosen list as custom, so its signature is checked but its signer is
    /// validated only if one of its pointers is not yet loaded.
    /// </summary>
    public void PreloadTSL(string URL)
    {
        InternalPreloadTSL(URL, null, null, true, true, false);
    }

    /// <summary>
    /// As PreloadTSL(URL), with optional helpers and a flag to always validate the custom list's
    /// signer certificate.
    /// </summary>
    public void PreloadTSL(string URL, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, bool ForceSignerCertValidation)
    {
        InternalPreloadTSL(URL, AHTTPClient, ACertValidator, true, true, ForceSignerCertValidation);
    }

    /// <summary>
    /// Looks the certificate up in the default lists at the current state of each service and
    /// returns only the status text.
    /// </summary>
    public string GetQualifiedStatus(TElX509Certificate Cert)
    {
        TElTrustServiceStatusList Dummy = null;
        TElTSLTSPType Dummy1 = null;
        TElTSLTSPService Dummy2 = null;
        TElTSLServiceHistoryInstance Dummy3 = null;
        return GetQualifiedStatusEx(Cert, true, null, null, null, SBUtils.__Global.EmptyDateTime(), ref Dummy, ref Dummy1, ref Dummy2, ref Dummy3);
    }

    /// <summary>
    /// Status lookup with an optional custom list set and helpers, at the current state of each
    /// service.
    /// </summary>
    public string GetQualifiedStatus(TElX509Certificate Cert, bool UseDefaultTSLs, TElStringList CustomTSLs, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator)
    {
        TElTrustServiceStatusList Dummy = null;
        TElTSLTSPType Dummy1 = null;
        TElTSLTSPService Dummy2 = null;
        TElTSLServiceHistoryInstance Dummy3 = null;
        return GetQualifiedStatusEx(Cert, UseDefaultTSLs, CustomTSLs, AHTTPClient, ACertValidator, SBUtils.__Global.EmptyDateTime(), ref Dummy, ref Dummy1, ref Dummy2, ref Dummy3);
    }

    /// <summary>
    /// Status lookup at a given moment; an empty moment means the current status.
    /// </summary>
    public string GetQualifiedStatus(TElX509Certificate Cert, bool UseDefaultTSLs, TElStringList CustomTSLs, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, DateTime ValidationMoment)
    {
        TElTrustServiceStatusList Dummy = null;
        TElTSLTSPType Dummy1 = null;
        TElTSLTSPService Dummy2 = null;
        TElTSLServiceHistoryInstance Dummy3 = null;
        return GetQualifiedStatusEx(Cert, UseDefaultTSLs, CustomTSLs, AHTTPClient, ACertValidator, ValidationMoment, ref Dummy, ref Dummy1, ref Dummy2, ref Dummy3);
    }

    /// <summary>
    /// Status lookup that also returns the list, provider and service that matched, using the
    /// current status.
    /// </summary>
    public string GetQualifiedStatusEx(TElX509Certificate Cert, bool UseDefaultTSLs, TElStringList CustomTSLs, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, ref TElTrustServiceStatusList ATSL, ref TElTSLTSPType ATSP, ref TElTSLTSPService ATSPService)
    {
        TElTSLServiceHistoryInstance Dummy = null;
        return GetQualifiedStatusEx(Cert, UseDefaultTSLs, CustomTSLs, AHTTPClient, ACertValidator, SBUtils.__Global.EmptyDateTime(), ref ATSL, ref ATSP, ref ATSPService, ref Dummy);
    }

    /// <summary>
    /// Searches the trusted lists for a service whose identity matches or issued Cert and returns
    /// its status for ValidationMoment. The out parameters get the matching list, provider, service
    /// and, when an older status applies, the history entry. An empty string means no match.
    /// </summary>
    public string GetQualifiedStatusEx(TElX509Certificate Cert, bool UseDefaultTSLs, TElStringList CustomTSLs, TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, DateTime ValidationMoment, ref TElTrustServiceStatusList ATSL, ref TElTSLTSPType ATSP, ref TElTSLTSPService ATSPService, ref TElTSLServiceHistoryInstance AHistoryInstance)
    {
        string Result = "";
        ATSL = null;
        ATSP = null;
        ATSPService = null;
        AHistoryInstance = null;
        // The out parameters are reset first, so a null certificate or a miss always leaves them
        // null.
        if (Cert == null)
            return Result;
        // With default lists off, no custom URLs and nothing loaded there is nothing to search.
        if (!UseDefaultTSLs && (CustomTSLs == null || CustomTSLs.Count == 0) && FItems.Count == 0)
            return Result;
        if (AHTTPClient == null)
            AHTTPClient = HTTPClient;
        if (ACertValidator == null)
            ACertValidator = CertificateValidator;
        // Outdated lists are moved aside and re-fetched before every lookup, so a lookup can
        // trigger downloads.
        UpdateTSLs(AHTTPClient, ACertValidator);
        TElStringList CertCountries = new TElStringList();
        try
        {
            // The issuer's country comes first; the subject's country is added only when it
            // differs, and each one is extended by UpdateCertCountries. For example, issuer BE and
            // subject CZ give BE, DE, CZ, SK.
            string country = Cert.IssuerRDN.GetFirstStringValueByOID((byte[])SBConstants.__Global.SB_CERT_OID_COUNTRY);
            CertCountries.Add(country);
            UpdateCertCountries(CertCountries, country);
            string subjCountry = Cert.SubjectRDN.GetFirstStringValueByOID((byte[])SBConstants.__Global.SB_CERT_OID_COUNTRY);
            if (country != subjCountry)
            {
                CertCountries.Add(subjCountry);
                UpdateCertCountries(CertCountries, subjCountry);
            }
            // When default lists are on, only the LOTL and the national lists whose territory
            // matches one of the collected countries are fetched, not every list the LOTL points
            // to.
            if (UseDefaultTSLs)
            {
                TElTSLManagerItem lotl = GetEULOTLItem();
                // A missing LOTL is loaded without walking its pointers but with forced signer
                // validation; the matching pointers are loaded selectively below.
                if (lotl == null)
                {
                    InternalPreloadTSL("https://ec.europa.eu/tools/lotl/eu-lotl.xml", AHTTPClient, ACertValidator, false, false, true);
                    lotl = GetEULOTLItem();
                }
                if (lotl != null && lotl.State == 7)
                {
                    for (int i = 0; i <= lotl.TSL.SchemeInformation.PointersToOtherTSL.Count - 1; i++)
                    {
                        TElTSLOtherTSLPointer pointer = lotl.TSL.SchemeInformation.PointersToOtherTSL[i];
                        // PDF pointers are skipped; territories compare without regard to case.
                        if (pointer.AdditionalInformation.GetMimeType() == "application/pdf")
                            continue;
                        string terr = pointer.AdditionalInformation.GetSchemeTerritory();
                        bool terrFound = false;
                        for (int j = 0; j <= CertCountries.Count - 1; j++)
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(CertCountries[j], terr))
                            {
                                terrFound = true;
                                break;
                            }
                        if (!terrFound)
                            continue;
                        string url = pointer.TSLLocation;
                        // Each matching national list is loaded as non-custom and then walks its
                        // own pointers.
                        if (GetItemByURL(url) == null)
                            InternalPreloadTSL(url, AHTTPClient, ACertValidator, false, true, false);
                    }
                }
            }
            // Custom URLs not already loaded are added as custom lists; ones already loaded keep
            // their current flag.
            if (CustomTSLs != null)
                for (int i = 0; i <= CustomTSLs.Count - 1; i++)
                    if (GetItemByURL(CustomTSLs[i]) == null)
                        InternalPreloadTSL(CustomTSLs[i], AHTTPClient, ACertValidator, true, true, false);
            FSynchronizer.WaitToRead();
            try
            {
                for (int i = 0; i <= FItems.Count - 1; i++)
                {
                    TElTSLManagerItem Item = FItems[i] as TElTSLManagerItem;
                    // Only signature-valid (5) or trusted (7) items are searched; a 5 item is
                    // promoted or skipped below once it matches.
                    if (Item.State != 7 && Item.State != 5)
                        continue;
                    // Custom lists are searched whatever their territory; default lists must have
                    // a scheme territory in the collected country list.
                    if (!Item.CustomTSL)
                    {
                        string terr = Item.TSL.SchemeInformation.SchemeTerritory;
                        bool terrFound = false;
                        for (int j = 0; j <= CertCountries.Count - 1; j++)
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(CertCountries[j], terr))
                            {
                                terrFound = true;
                                break;
                            }
                        if (!terrFound)
                            continue;
                    }
                    for (int j = 0; j <= Item.TSL.TrustServiceProviderList.Count - 1; j++)
                    {
                        TElTSLTSPType TSP = Item.TSL.TrustServiceProviderList[j];
                        for (int l = 0; l <= TSP.TSPServices.Count - 1; l++)
                        {
                            TElTSLTSPService Service = TSP.TSPServices[l];
                            // A service matches when its digital identity is the certificate
                            // itself or the one that issued it.
                            if (Service.ServiceInformation.ServiceDigitalIdentity.IsMatch(Cert) ||
                                Service.ServiceInformation.ServiceDigitalIdentity.IsIssued(Cert))
                            {
                                // A matching State 5 list gets full signer validation now, and is
                                // skipped if it does not reach 7.
                                if (Item.State == 5)
                                    ValidateTSL(Item, AHTTPClient, ACertValidator, true);
                                if (Item.State != 7)
                                    continue;
                                // An empty moment, or a moment at or after the service's current
                                // status start, returns the current status; the first such match
                                // across lists, providers and services wins.
                                if (SBUtils.__Global.IsEmptyDateTime(ValidationMoment) || SBUtils.__Global.DateTimeCompare(ValidationMoment, Service.ServiceInformation.StatusStartingTime) >= 0)
                                {
                                    ATSL = Item.TSL;
                                    ATSP = TSP;
                                    ATSPService = Service;
                                    Result = Service.ServiceInformation.ServiceStatus;
                                    return Result;
                                }
                                else
                                    for (int m = 0; m <= Service.ServiceHistory.Count - 1; m++)
                                    {
                                        // For an earlier moment, history entries are scanned in
                                        // stored order and the first one starting at or before the
                                        // moment is returned; if none does, the search moves on to
                                        // the next service.
                                        TElTSLServiceHistoryInstance ServiceInstance = Service.ServiceHistory[m];
                                        if (SBUtils.__Global.DateTimeCompare(ValidationMoment, ServiceInstance.StatusStartingTime) >= 0)
                                        {
                                            ATSL = Item.TSL;
                                            ATSP = TSP;
                                            ATSPService = Service;
                                            AHistoryInstance = ServiceInstance;
                                            Result = ServiceInstance.ServiceStatus;
                                            return Result;
                                        }
                                    }
                            }
                        }
                    }
                }
            }
            finally
            {
                FSynchronizer.Done();
            }
        }
        finally
        {
            object CertCountriesObj = CertCountries;
            SBUtils.__Global.FreeAndNil(ref CertCountriesObj);
        }

        return Result;
    }

    /// <summary>
    /// Refreshes outdated lists with the manager's own HTTP client and validator.
    /// </summary>
    public void UpdateTSLs()
    {
        UpdateTSLs(null, null);
    }

    /// <summary>
    /// Retries failed downloads and moves any list past its NextUpdate time to the outdated list,
    /// then loads that list's distribution points as new items, all under the write lock.
    /// </summary>
    public void UpdateTSLs(TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator)
    {
        if (AHTTPClient == null)
            AHTTPClient = HTTPClient;
        if (ACertValidator == null)
            ACertValidator = CertificateValidator;
        // One UTC time is taken up front so every item is compared against the same moment.
        DateTime Now = SBUtils.__Global.DateTimeUtcNow();
        FSynchronizer.WaitToWrite();
        try
        {
            int i = 0;
            // Remaining caps the loop at the starting item count, so items added during the pass
            // by distribution-point loading are not visited. For example, with 3 items where the
            // first is outdated and re-added, the pass still makes only 3 iterations.
            int Remaining = FItems.Count;
            while (i < FItems.Count && Remaining-- > 0)
            {
                TElTSLManagerItem Item = FItems[i] as TElTSLManagerItem;
                // Items stuck at 1 or 2 after a failed download are reset to 0 so
                // InternalPreloadTSLItem fetches them again.
                if (Item.State == 1 || Item.State == 2)
                {
                    Item.State = 0;
                    InternalPreloadTSLItem(Item, AHTTPClient, ACertValidator, Item.CustomTSL, false);
                }
                // Only items past their signature check (5, 6 or 7) are checked for expiry; a
                // next-update time at or before now counts as outdated.
                if ((Item.State == 7 || Item.State == 5 || Item.State == 6)
                    && SBUtils.__Global.DateTimeCompare(Now, Item.TSL.SchemeInformation.NextUpdate.Value) >= 0)
                {
                    // outdated
                    FItems.RemoveAt(i);
                    // The item leaves the current list before its distribution points load, so a
                    // point with the same URL creates a fresh item instead of matching this stale
                    // one.
                    FOutdatedItems.Add(Item);
                    // Each distribution point is loaded with the outdated item's custom flag and
                    // walks its pointers; the index does not advance because RemoveAt shifted the
                    // next item into slot i.
                    for (int j = 0; j <= Item.TSL.SchemeInformation.DistributionPoints.Count - 1; j++)
                        InternalPreloadTSL(Item.TSL.SchemeInformation.DistributionPoints[j], AHTTPClient, ACertValidator,
                            Item.CustomTSL, true, false);
                }
                else
                    i++;
            }
        }
        finally
        {
            FSynchronizer.Done();
        }
    }

    /// <summary>
    /// Accepted LOTL signer certificates, built on first read from the embedded set and extended as
    /// trusted LOTLs are validated.
    /// </summary>
    public TElCustomCertStorage EULOTLCertificates
    {
        get
        {
            return GetEULOTLCertificates();
        }
    }

    /// <summary>
    /// Combined retrieve log of all items, rebuilt when empty.
    /// </summary>
    public TElStringList RetrieveLog
    {
        get
        {
            return GetRetrieveLog();
        }
    }

    /// <summary>
    /// Combined validation log of all items, rebuilt when empty.
    /// </summary>
    public TElStringList ValidationLog
    {
        get
        {
            return GetValidationLog();
        }
    }

    /// <summary>
    /// Number of current items, the valid index range for the indexer.
    /// </summary>
    public int Count
    {
        get
        {
            return GetCount();
        }
    }

    /// <summary>
    /// Indexed access to current items, exposed under the name Items; out-of-range indexes throw.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Items")]
    public TElTSLManagerItem this[int Index]
        {
        get
        {
            return GetItem(Index);
        }
    }

    /// <summary>
    /// Reading creates an owned client if none is set; assigning frees only an owned client.
    /// </summary>
    public TElHTTPSClient HTTPClient
    {
        get
        {
            return GetHTTPClient();
        }
        set
        {
            SetHTTPClient(value);
        }
    }

    /// <summary>
    /// Reading creates an owned validator if none is set; assigning frees only an owned validator.
    /// </summary>
    public TElX509CertificateValidator CertificateValidator
    {
        get
        {
            return GetCertificateValidator();
        }
        set
        {
            SetCertificateValidator(value);
        }
    }

    /// <summary>
    /// Handlers are combined into one delegate; DoError calls it with an error code, 0 when the
    /// code is unknown, and a message.
    /// </summary>
    public event TSBTSLManagerErrorEvent OnError
    {
        add
        {
            FOnError = (TSBTSLManagerErrorEvent)Delegate.Combine(FOnError, value);
        }
        remove
        {
            FOnError = (TSBTSLManagerErrorEvent)Delegate.Remove(FOnError, value);
        }
    }

    /// <summary>
    /// Handlers receive the HTTP status of a download that did not return 200.
    /// </summary>
    public event TSBTSLManagerHTTPErrorEvent OnHTTPError
    {
        add
        {
            FOnHTTPError = (TSBTSLManagerHTTPErrorEvent)Delegate.Combine(FOnHTTPError, value);
        }
        remove
        {
            FOnHTTPError = (TSBTSLManagerHTTPErrorEvent)Delegate.Remove(FOnHTTPError, value);
        }
    }

    /// <summary>
    /// Decodes one Base64 certificate into Cert and adds it to FEULOTLCerts, which must already
    /// exist; decode or load failures are swallowed, so a bad entry is skipped.
    /// </summary>
    private void LoadCert(TElX509Certificate Cert, string Data)
    {
        byte[] Buffer = SBXMLUtils.__Global.ConvertFromBase64String(Data);
        try
        {
            Cert.LoadFromBuffer(Buffer, 0, Buffer != null ? Buffer.Length : 0);
            FEULOTLCerts.Add(Cert, false);
        }
        catch (Exception)
        {
        }
        // The decoded buffer is released whether or not the load succeeded.
        SBUtils.__Global.ReleaseArray(ref Buffer);
    }

    /// <summary>
    /// Adds extra territory codes to try for a certificate country, so matching lists under another
    /// code are also searched. For example, GB adds PT and UK, giving GB, PT, UK; a country with no
    /// entry here adds nothing.
    /// </summary>
    private static void UpdateCertCountries(TElStringList CertCountries, string s)
    {
        // An empty or missing country adds six fixed territories instead of none.
        if (SBStrUtils.__Global.StringIsEmpty(s))
        {
            CertCountries.Add("BE");
            CertCountries.Add("BG");
            CertCountries.Add("EE");
            CertCountries.Add("ES");
            CertCountries.Add("IT");
            CertCountries.Add("UK");
        }
        else
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(s, "BE"))
            CertCountries.Add("DE");
        else
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(s, "CZ"))
            CertCountries.Add("SK");
        else
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(s, "EU"))
            CertCountries.Add("ES");
        else
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(s, "GB"))
        {
            // GB is the only non-empty country that adds two territories.
            CertCountries.Add("PT");
            CertCountries.Add("UK");
        }
        else
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(s, "GR"))
            CertCountries.Add("EL");
        else
                                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(s, "IT"))
            CertCountries.Add("RO");
    }
}
}
