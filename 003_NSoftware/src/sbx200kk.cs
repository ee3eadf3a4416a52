/*
 * Moves certificates, CRLs and OCSP responses between the library's storage and validator objects
 * and the wrapper lists sbx200u, sbx200ac and sbx200ad, in both directions. Every method with a
 * clear flag clears its destination before it checks the source for null, so passing clear with a
 * null source still empties the destination. To build a list entry, the code creates a new
 * wrapper, fills it from the native object and only then appends it with d. If filling throws, the
 * wrapper is passed by reference to sbx200jo.a and the exception is rethrown, so that element is
 * never appended.
 */
using System;

using SBCertValidator;
using SBCRL;
using SBCRLStorage;
using SBOCSPStorage;
using SBCustomCertStorage;
using SBX509;

public class sbx200kk
{
    /// <summary>
    /// Hands each stored OCSP response to the validator as a known response, in storage order;
    /// responses is read without a null check.
    /// </summary>
    public static void a(TElOCSPResponseStorage responses, TElX509CertificateValidator validator)
    {
        int index = 0;
        // Visits indices 0 to Count-1 by moving last one past the end and stopping when index
        // reaches it; with Count 3, last becomes 3 and indices 0, 1, 2 run, while with Count 0 the
        // body never runs. Every loop below uses the same pattern.
        int last = responses.Count - 1;
        index = 0;
        if (index <= last)
        {
            last += 1;
            do
            {
                validator.AddKnownOCSPResponses(responses[index]);
                index += 1;
            }
            while (index != last);
        }
    }
    /// <summary>
    /// Appends the certificate with copyKey defaulting to true.
    /// </summary>
    public static void b(TElX509Certificate certificate, sbx200u list, bool clear)
    {
        a(certificate, list, clear, true);
    }
    /// <summary>
    /// Appends one new wrapper built from the certificate, passing copyKey on to the wrapper's a
    /// method.
    /// </summary>
    public static void a(TElX509Certificate certificate, sbx200u list, bool clear, bool copyKey)
    {
        if (clear)
        {
            list.Clear();
        }

        if (certificate == null)
        {
            return;
        }

        sbx200w item = new sbx200w();
        try
        {
            item.a(certificate, copyKey);
        }
        catch (Exception)
        {
            // The partly filled wrapper goes to sbx200jo.a by reference before the rethrow, so the
            // failed item never reaches the list.
            object tmp = item;
            sbx200jo.a(ref tmp);
            item = (sbx200w)tmp;
            throw;
        }

        list.d(item);
    }
    /// <summary>
    /// List-to-storage copy with copyKey defaulting to true.
    /// </summary>
    public static void a(sbx200u list, TElCustomCertStorage storage, bool clear)
    {
        a(list, storage, clear, true);
    }

    /// <summary>
    /// Adds each wrapped NativeCertificate to the storage in list order, forwarding copyKey to
    /// storage.Add.
    /// </summary>
    public static void a(sbx200u list, TElCustomCertStorage storage, bool clear, bool copyKey)
    {
        if (clear)
        {
            storage.Clear();
        }

        if (list == null)
        {
            return;   
        }
        
        int index = 0;
        int last = list.Count - 1;
        index = 0;
        if (index <= last)
        {
            last += 1;
            do
            {
                storage.Add(list.a(index).NativeCertificate, copyKey);
                index += 1;
            }
            while (index != last);
        }
    }
    public static void a(TElCustomCertStorage storage, sbx200u list, bool clear)
    {
        a(storage, list, clear, true);
    }

    /// <summary>
    /// Builds a fresh wrapper for each stored certificate; if element i fails, the elements before
    /// it stay appended.
    /// </summary>
    public static void a(TElCustomCertStorage storage, sbx200u list, bool clear, bool copyKey)
    {
        if (clear)
        {
            list.Clear();
        }

        if (storage == null)
        {
            return;
        }

        int index = 0;
        int last = storage.Count - 1;

        index = 0;
        if (index <= last)
        {
            last += 1;

            do
            {
                sbx200w item = new sbx200w();

                try
                {
                    item.a(storage[index], copyKey);
                }
                catch (Exception)
                {
                    object tmp = item;
                    sbx200jo.a(ref tmp);
                    item = (sbx200w)tmp;
                    throw;
                }
                
                list.d(item);
                index += 1;
            }
            while(index != last);
        }
    }
    /// <summary>
    /// Flattens the certificate's Chain into the list in chain order, or adds the certificate alone
    /// when Chain is null; the inner calls pass clear as false, so the list is cleared at most
    /// once, and they pass copyKey as false.
    /// </summary>
    public static void a(TElX509Certificate certificate, sbx200u chain, bool clear)
    {
        if (clear)
        {
            chain.Clear();
        }

        if (certificate == null)
        {
            return;
        }

        if (certificate.Chain == null)
        {
            // Just one certificate.
            a(certificate, chain, false, false);
        }
        else
        {
            int index = 0;
            int last = certificate.Chain.Count - 1;
            index = 0;
            if (index <= last)
            {
                last += 1;
                do
                {
                    a(certificate.Chain[index], chain, false, false);
                    index += 1;
                }
                while (index != last);
            }
        }
    }
    /// <summary>
    /// Adds each wrapped NativeCRL to the CRL storage in list order.
    /// </summary>
    public static void a(sbx200ac list, TElCustomCRLStorage storage, bool clear)
    {
        if (clear)
        {
            storage.Clear();
        }

        if (list == null)
        {
            return;
        }

        int index = 0;
        int last = list.Count - 1;
        index = 0;
        if (index <= last)
        {
            last += 1;
            do
            {
                storage.Add(list[index].NativeCRL);
                index += 1;
            }
            while (index != last);
        }
    }
    public static void a(TElCustomCRLStorage storage, sbx200ac list, bool clear)
    {
        if (clear)
        {
            list.Clear();
        }

        if (storage == null)
        {
            return;
        }

        int index = 0;
        int last = storage.Count - 1;
        index = 0;
        if (index <= last)
        {
            last += 1;
            do
            {
                sbx200bb item = new sbx200bb();

                // The wrapper's NativeCRL is cast to TElCertificateRevocationList and filled via
                // Assign from the stored CRL.
                try
                {
                    ((TElCertificateRevocationList)item.NativeCRL).Assign(storage[index]);
                }
                catch (Exception)
                {
                    object tmp = item;
                    sbx200jo.a(ref tmp);
                    item = (sbx200bb)tmp;
                    throw;
                }
                
                list.d(item);
                index += 1;
            }
            while(index != last);
        }
    }
    /// <summary>
    /// Adds each wrapped NativeResponse to the OCSP storage in list order.
    /// </summary>
    public static void a(sbx200ad list, TElOCSPResponseStorage storage, bool clear)
    {
        if (clear)
        {
            storage.Clear();
        }

        if (list == null)
        {
            return;
        }

        int index = 0;
        int last = list.Count - 1;
        index = 0;
        if (index <= last)
        {
            last += 1;
            do
            {
                storage.Add(list[index].NativeResponse);
                index += 1;
            }
            while (index != last);
        }
    }
    public static void a(TElOCSPResponseStorage storage, sbx200ad list, bool clear)
    {
        if (clear)
        {
            list.Clear();
        }

        if (storage == null)
        {
            return;   
        }

        int index = 0;
        int last = storage.Count - 1;
        index = 0;
        if (index <= last)
        {
            last += 1;
            do
            {
                sbx200dj item = new sbx200dj();

                try
                {
                    // Fills the new wrapper's NativeResponse from the stored response via Assign.
                    item.NativeResponse.Assign(storage[index]);
                }
                catch (Exception)
                {
                    object tmp = item;
                    sbx200jo.a(ref tmp);
                    item = (sbx200dj)tmp;
                    throw;
                }
                
                list.d(item);
                index += 1;
            }
            while(index != last);
        }
    }
}
