/*
 * Hosts a SAML service provider server that serves files from a base directory, forwards server
 * events to an optional owner object, and exposes the server's settings as properties plus named
 * settings read and written through cb and cc. The constructor builds the server with an in-memory
 * session manager, a one-time-use cache, a disk file adapter and certificate holders, and
 * subscribes every Handle method to a server event. When notifyOnOperations is set, several
 * handlers raise named notifications while holding notificationLock and then read back fields such
 * as samlAction, samlResourceProtected and samlBuffer, which the listener can change through cc
 * during the call. ax checks its preconditions, loads certificates, IdP endpoints and protected
 * resources into the server and activates it. ay deactivates it and empties the certificate
 * storages so the next start reloads them.
 */
using System;
using System.IO;

using SBSAMLServiceProvider;
using SBCustomCertStorage;
using SBDiskFSAdapter;
using SBSharedResource;
using SBTCPServer;
using SBUtils;
using SBXMLSec;
using tstring = System.String;
using SBXMLSAMLCore;
using SBXMLSAMLCommon;
using SBXMLSAMLProtocol;
using SBXMLSAMLBind;
using SBXMLSAMLMetadata;

/// <summary>
/// Instances are made through the nested ou registration object, and are torn down through cj,
/// which passes each owned helper object through sbx200jo.a before calling the base.
/// </summary>
public class sbx200ft : sbx200kg {
  /// <summary>
  /// Assigned only when the constructor's component argument is an sbx200fs; most handlers check it
  /// for null before firing, so events are dropped when no owner was given.
  /// </summary>
  protected sbx200fs owner;
  protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;
  protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;
  protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
  protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;
  /// <summary>
  /// serverCertList is the list owned by this object; serverCertificates is what the property
  /// returns and is either that same list or null after it is set to null.
  /// </summary>
  protected sbx200u serverCertList;
  protected sbx200u serverCertificates;
  /// <summary>
  /// Filled from serverCertList only inside ax and emptied in ay, so certificates added to the list
  /// while running take effect on the next start.
  /// </summary>
  protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;
  /// <summary>
  /// Same owned-list and exposed-reference pairing as the server certificate fields, loaded into
  /// signingChainStorage when ax runs.
  /// </summary>
  protected sbx200u signingChainList;
  protected sbx200u signingChain;
  protected SBCustomCertStorage.TElMemoryCertStorage signingChainStorage;
  /// <summary>
  /// Each Holder field is the object owned here and handed to the server by ApplyCertificates; the
  /// matching Certificate field is what the property exposes and is set to null when the property
  /// is cleared, while the holder stays.
  /// </summary>
  protected sbx200w signingCertHolder;
  protected sbx200w signingCertificate;
  protected sbx200w encryptionCertHolder;
  protected sbx200w encryptionCertificate;
  protected sbx200w metaSigningCertHolder;
  protected sbx200w metaSigningCertificate;
  /// <summary>
  /// Written by HandleSSLError just before FireError so the owner can read origin and severity
  /// through ErrorOrigin and ErrorSeverity inside the error callback.
  /// </summary>
  protected int errorOrigin;
  protected int errorSeverity;
  protected tstring tempPath;
  protected sbx200af socketSettings;
  protected sbx200m2 tlsSettings;
  protected sbx200ab externalCrypto;
  protected bool dualStack;
  protected tstring organizationName;
  protected tstring organizationDisplayName;
  protected tstring organizationURL;
  protected tstring organizationLang;
  protected tstring contactPerson;
  protected tstring attributeConsumingService;
  protected tstring sigCanonicalizationMethod;
  protected bool sigAfterIssuer;
  protected bool sigBeforeDescriptor;
  protected tstring sigMethod;
  protected tstring sigDigestMethod;
  protected tstring idpSSO;
  protected tstring idpSLS;
  protected tstring idpARS;
  protected tstring idpAQS;
  /// <summary>
  /// Reply channel for notifications: the resource and message handlers write a default here, fire
  /// the notification, then act on whatever value is left, which the listener can set through cc
  /// with the SAMLAction name.
  /// </summary>
  protected tstring samlAction;
  protected bool samlResourceProtected;
  protected bool samlResourceSpecial;
  /// <summary>
  /// Bytes handed back by the listener during a SAMLResourceRead notification, settable as raw data
  /// through SAMLBuffer or as UTF-8 text through SAMLString.
  /// </summary>
  protected byte[] samlBuffer;
  /// <summary>
  /// Guards the shared reply fields above, since several session threads can raise notifications at
  /// once and each writes a default, fires, and reads the reply as one unit.
  /// </summary>
  protected SBSharedResource.TElSharedResource notificationLock;
  protected bool notifyOnOperations;
  // Event handlers
  protected void HandleAccept(Object sender, SBSocket.TElSocket socket, ref bool accept) {
    if (owner != null) {
      Boolean[] acceptBox = sbx200jo.b(accept);
      owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptBox);
      accept = sbx200jo.a(acceptBox);
    };
  }

  protected void HandleConnect(Object sender, Int64 threadId, SBSocket.TElSocket socket) {
    if (owner != null) {
      owner.FireConnect(threadId, socket.RemoteIPAddress, socket.Port);
    };
  }

  /// <summary>
  /// Only a session thread sender carries a thread id; any other sender is reported with id -1 so
  /// FireDisconnect is still called.
  /// </summary>
  protected void HandleDisconnect(Object sender) {
    if (owner != null) {
      Int64 threadId;
      if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) {
        threadId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ThreadId;
      } else {
        threadId = -1;
      };
      owner.FireDisconnect(threadId);
    };
  }

  /// <summary>
  /// Lets the listener decide whether a URL is protected or special: the server's current flags are
  /// placed in the shared fields, the notification fires, and the possibly changed fields are
  /// copied back into the ref arguments before the lock is released. With notifications off the
  /// server's flags pass through unchanged.
  /// </summary>
  protected void HandleResourceRequested(Object sender, tstring url, ref bool isProtected, ref bool isSpecial) {
    if (notifyOnOperations && !(owner == null)) {
      notificationLock.WaitToWrite();
      try {
        samlResourceProtected = isProtected;
        samlResourceSpecial = isSpecial;
        this.owner.FireNotification("SAMLResourceRequested", url);
        isProtected = samlResourceProtected;
        isSpecial = samlResourceSpecial;
      } finally {
        notificationLock.Done();
      };
    };
  }

  /// <summary>
  /// Chooses how a requested resource is opened; the action starts as "auto" and only a listener
  /// reply can change it, so with notifications off every resource is opened from disk.
  /// </summary>
  protected void HandleResourceOpen(Object sender, tstring url, ref Object data) {
    Object handle = null;
    tstring action;
    action = "auto";
    int result;
    if (notifyOnOperations && !(owner == null)) {
      notificationLock.WaitToWrite();
      try {
        samlAction = action;
        this.owner.FireNotification("SAMLResourceOpen", url);
        action = samlAction;
      } finally {
        notificationLock.Done();
      };
    };
    // "reject" yields a null data object, which HandleResourceRead and HandleResourceClose then
    // receive from the server.
    if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "reject")) {
      data = null;
      return;
    };
    // "override" opens no file; the sbx200s7 object records the URL and a false flag, and later
    // reads pull bytes from the listener instead of the disk.
    if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "override")) {
      sbx200s7 special = new sbx200s7();
      special.a = url;
      special.b = false;
      data = special;
      return;
    };
    // Any other action, including unknown words, opens the path through the disk adapter with
    // write sharing denied; a nonzero result leaves data null rather than raising.
    result = (int)diskAdapter.FileOpen(url, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref handle);
    if (result != 0) {
      data = null;
    } else {
      data = handle;
    };
  }

  /// <summary>
  /// Fills the server's buffer for one read and sets count to the bytes supplied, with count 0
  /// marking the end. Listener-supplied resources are handled in the first branch and every other
  /// data object is read from disk.
  /// </summary>
  protected void HandleResourceRead(Object sender, Object data, ref byte[] buffer, ref int count) {
    Object handle;
    Int32 error;
    error = 0;
    if (notifyOnOperations && data is sbx200s7) {
      sbx200s7 special = data as sbx200s7;
      byte[] pending = special.c;
      Int32 pendingLength;
      if (pending != null) {
        pendingLength = pending.Length;
      } else {
        pendingLength = 0;
      };
      Int32 chunk;
      // Bytes left over from an earlier, larger listener reply are served first without a new
      // notification. Example: 10 bytes left and count 4 copies 4 and keeps the other 6 for the
      // next call.
      if (pendingLength > 0) {
        byte[] source = special.c;
        Int32 sourceLength;
        if (source != null) {
          sourceLength = source.Length;
        } else {
          sourceLength = 0;
        };
        chunk = (Int32)SBUtils.__Global.Min(sourceLength, count);
        count = chunk;
        sbx200jo.a(special.c, 0, buffer, 0, chunk);
        sbx200s7 target = special;
        byte[] rest = special.c;
        Int32 offset = chunk;
        byte[] whole = special.c;
        Int32 wholeLength;
        if (whole != null) {
          wholeLength = whole.Length;
        } else {
          wholeLength = 0;
        };
        target.c = sbx200jo.a(rest, offset, wholeLength - chunk);
        return;
      };
      // The flag set once the listener returned an empty buffer makes all later reads report end
      // of data without asking again.
      if (special.b) {
        count = 0;
        return;
      };
      // samlBuffer is reset before firing so an empty buffer after the call means the listener
      // supplied nothing; the early return inside try still releases the lock through finally.
      notificationLock.WaitToWrite();
      try {
        samlBuffer = sbx200jo.h();
        owner.FireNotification("SAMLResourceRead", (data as sbx200s7).a);
        byte[] supplied = samlBuffer;
        Int32 suppliedLength;
        if (supplied != null) {
          suppliedLength = supplied.Length;
        } else {
          suppliedLength = 0;
        };
        if (suppliedLength == 0) {
          special.b = true;
          count = 0;
          return;
        };
        byte[] copySource = samlBuffer;
        Int32 copyLength;
        if (copySource != null) {
          copyLength = copySource.Length;
        } else {
          copyLength = 0;
        };
        // Only as much as the caller's count allows is copied; the remainder is kept on the object
        // so the following reads drain it before another notification. Example: a 3000-byte reply
        // with count 1024 returns 1024 and keeps 1976.
        chunk = (Int32)SBUtils.__Global.Min(copyLength, count);
        count = chunk;
        sbx200jo.a(samlBuffer, 0, buffer, 0, chunk);
        sbx200s7 remainderTarget = special;
        byte[] remainderSource = samlBuffer;
        Int32 remainderOffset = chunk;
        byte[] full = samlBuffer;
        Int32 fullLength;
        if (full != null) {
          fullLength = full.Length;
        } else {
          fullLength = 0;
        };
        remainderTarget.c = sbx200jo.a(remainderSource, remainderOffset, fullLength - chunk);
      } finally {
        notificationLock.Done();
      };
      return;
    };
    handle = data;
    // Disk reads report failure through the error out argument instead of an exception; any
    // nonzero error turns the result into zero bytes, which ends the read.
    count = diskAdapter.FileRead(handle, buffer, 0, count, ref error);
    if (error != 0) {
      count = 0;
    };
  }

  /// <summary>
  /// Listener-supplied resources get a SAMLResourceClose notification with their URL and are then
  /// passed to sbx200jo.a; everything else is treated as a disk handle and closed through the
  /// adapter.
  /// </summary>
  protected void HandleResourceClose(Object sender, Object data) {
    if (notifyOnOperations && data is sbx200s7) {
      sbx200s7 special = data as sbx200s7;
      if (owner != null) {
        notificationLock.WaitToWrite();
        try {
          this.owner.FireNotification("SAMLResourceClose", special.a);
        } finally {
          notificationLock.Done();
        };
      };
      Object obj = special;
      sbx200jo.a(ref obj);
      special = (sbx200s7)(obj);
      special = null;
    } else {
      diskAdapter.FileClose(data);
    };
  }

  /// <summary>
  /// Converts the flags into the values stored for ErrorSeverity (2 fatal, 1 otherwise) and
  /// ErrorOrigin (1 remote, 0 local) before FireError, so the owner sees them during the callback;
  /// the message passed is empty and only the code is reported.
  /// </summary>
  protected void HandleSSLError(Object sender, Int32 errorCode, Boolean fatal, Boolean remote) {
    if (fatal) {
      errorSeverity = 2;
    } else {
      errorSeverity = 1;
    };
    if (remote) {
      errorOrigin = 1;
    } else {
      errorOrigin = 0;
    };
    if (owner != null) {
      owner.FireError(errorCode, "");
    };
  }

  /// <summary>
  /// Subscribed to both session create and destroy, and tells them apart by the session's Stage: 0
  /// fires SessionEstablished, 10 fires SessionClosed, and any other stage fires nothing.
  /// </summary>
  protected void HandleSession(Object sender, SBXMLSAMLCommon.TElSAMLSession session) {
    SBSAMLServiceProvider.TElSAMLSPSession spSession = (session as object) as SBSAMLServiceProvider.TElSAMLSPSession;
    SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
    if ((int)spSession.Stage == 0) {
      owner.FireSessionEstablished(thread.ThreadId, spSession.Session);
    } else if ((int)spSession.Stage == 10) {
      owner.FireSessionClosed(thread.ThreadId);
    };
  }

  /// <summary>
  /// Adds the configured organization, requested attributes, contact person and signature options
  /// to the SP metadata before the server writes it; roots that are not entity descriptors are left
  /// untouched.
  /// </summary>
  protected void HandleMetadataPrepared(Object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata) {
    if (!((metadata.RootElement as Object) is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)) {
      return;
    };
    SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entity = (metadata.RootElement as Object) as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
    tstring orgName = organizationName;
    Int32 orgNameLength;
    if (orgName != null) {
      orgNameLength = orgName.Length;
    } else {
      orgNameLength = 0;
    };
    SBXMLSAMLMetadata.TElSAMLOrganizationNameElement nameElement;
    SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayNameElement;
    SBXMLSAMLMetadata.TElSAMLOrganizationURLElement urlElement;
    // The Organization element is created only when a name is set; display name and URL are added
    // only inside it, so setting them without a name has no effect. All three use
    // organizationLang.
    if (orgNameLength > 0) {
      entity.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
      nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
      nameElement.Value = organizationName;
      nameElement.Lang = organizationLang;
      entity.Organization.OrganizationNames.Add(nameElement);
      tstring displayName = organizationDisplayName;
      Int32 displayNameLength;
      if (displayName != null) {
        displayNameLength = displayName.Length;
      } else {
        displayNameLength = 0;
      };
      if (displayNameLength > 0) {
        displayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
        displayNameElement.Value = organizationDisplayName;
        displayNameElement.Lang = organizationLang;
        entity.Organization.OrganizationDisplayNames.Add(displayNameElement);
      };
      tstring orgUrl = organizationURL;
      Int32 orgUrlLength;
      if (orgUrl != null) {
        orgUrlLength = orgUrl.Length;
      } else {
        orgUrlLength = 0;
      };
      if (orgUrlLength > 0) {
        urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
        urlElement.Value = organizationURL;
        urlElement.Lang = organizationLang;
        entity.Organization.OrganizationURLs.Add(urlElement);
      };
    };
    tstring acsText = attributeConsumingService;
    Int32 acsLength;
    if (acsText != null) {
      acsLength = acsText.Length;
    } else {
      acsLength = 0;
    };
    SBXMLSAMLMetadata.TElSAMLContactPersonElement contact;
    SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement service;
    SBXMLSAMLCore.TElSAMLElement extension;
    tstring[] pairs, attrParts;
    tstring key, itemValue, rawKey, tagName, tagNamespace;
    SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName, serviceDescription;
    SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement requestedAttr;
    Int32 i, pos;
    // attributeConsumingService is a ';'-separated list of key=value pairs with keys name, desc,
    // lang and attr, where attr may repeat; it is applied only when the entity already has a
    // descriptor. Example: "name=Portal;lang=en;attr=mail|fmt|Email" gives a service named Portal
    // in language en requesting one attribute.
    if ((acsLength > 0) && (entity.Descriptors.Count > 0)) {
      service = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
      serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
      serviceName.ElementName = "ServiceName";
      serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
      serviceDescription.ElementName = "ServiceDescription";
      pairs = sbx200jo.a(attributeConsumingService, ';', true);
      if (pairs != null) {
        for (i = 0; i < pairs.Length; i = (Int32)(i + 1)) {
          tstring pair = pairs[i];
          Int32 pairLength;
          if (pair != null) {
            pairLength = pair.Length;
          } else {
            pairLength = 0;
          };
          // Empty pairs, such as the one after a trailing ';', are skipped; pairs with a key other
          // than the four recognised ones are ignored.
          if (pairLength == 0) {
            continue;
          };
          pos = sbx200jo.a(pairs[i], "=");
          rawKey = sbx200jo.v(sbx200jo.a(pairs[i], sbx200jo.k(), pos - sbx200jo.j() - 1));
          key = sbx200jo.f(rawKey);
          itemValue = sbx200jo.a(pairs[i], pos + 1);
          if (SBStrUtils.__Global.StringEquals(key, "name")) {
            serviceName.Value = itemValue;
          } else if (SBStrUtils.__Global.StringEquals(key, "desc")) {
            serviceDescription.Value = itemValue;
          } else if (SBStrUtils.__Global.StringEquals(key, "lang")) {
            serviceName.Lang = itemValue;
            serviceDescription.Lang = itemValue;
          } else if (SBStrUtils.__Global.StringEquals(key, "attr")) {
            // An attr value is split on '|' into name, name format and friendly name; missing
            // parts leave those properties unset, so "attr=mail" sets only the name.
            requestedAttr = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
            requestedAttr.UseIsRequired = false;
            requestedAttr.Name = itemValue;
            attrParts = sbx200jo.a(itemValue, '|', false);
            tstring[] partsForName = attrParts;
            Int32 nameCount;
            if (attrParts != null) {
              nameCount = partsForName.Length;
            } else {
              nameCount = 0;
            };
            if (nameCount > 0) {
              requestedAttr.Name = attrParts[0];
            };
            tstring[] partsForFormat = attrParts;
            Int32 formatCount;
            if (attrParts != null) {
              formatCount = partsForFormat.Length;
            } else {
              formatCount = 0;
            };
            if (formatCount > 1) {
              requestedAttr.NameFormat = attrParts[1];
            };
            tstring[] partsForFriendly = attrParts;
            Int32 friendlyCount;
            if (attrParts != null) {
              friendlyCount = partsForFriendly.Length;
            } else {
              friendlyCount = 0;
            };
            if (friendlyCount > 2) {
              requestedAttr.FriendlyName = attrParts[2];
            };
            service.RequestedAttributes.Add(requestedAttr);
          };
        };
      };
      tstring nameValue = serviceName.Value;
      Int32 nameValueLength;
      if (nameValue != null) {
        nameValueLength = nameValue.Length;
      } else {
        nameValueLength = 0;
      };
      // ServiceName and ServiceDescription are added only when a value was given, so a list of
      // only attr pairs yields a service with requested attributes and no names.
      if (nameValueLength > 0) {
        service.ServiceNames.Add(serviceName);
      };
      tstring descValue = serviceDescription.Value;
      Int32 descValueLength;
      if (descValue != null) {
        descValueLength = descValue.Length;
      } else {
        descValueLength = 0;
      };
      if (descValueLength > 0) {
        service.ServiceDescriptions.Add(serviceDescription);
      };
      // The service always gets index 0 and is attached only when the first descriptor is an SP
      // SSO descriptor; otherwise the built service is discarded.
      service.Index = 0;
      if ((entity.Descriptors[0] as Object) is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement) {
        (entity.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
      };
    };
    tstring contactText = contactPerson;
    Int32 contactLength;
    if (contactText != null) {
      contactLength = contactText.Length;
    } else {
      contactLength = 0;
    };
    // contactPerson uses the same ';'-separated key=value format; the contact type starts as other
    // and is added to the entity once, after all pairs are processed.
    if (contactLength > 0) {
      contact = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
      contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
      pairs = sbx200jo.a(contactPerson, ';', true);
      if (pairs != null) {
        for (i = 0; i < pairs.Length; i = (Int32)(i + 1)) {
          tstring contactPair = pairs[i];
          Int32 contactPairLength;
          if (contactPair != null) {
            contactPairLength = contactPair.Length;
          } else {
            contactPairLength = 0;
          };
          if (contactPairLength == 0) {
            continue;
          };
          pos = sbx200jo.a(pairs[i], "=");
          rawKey = sbx200jo.v(sbx200jo.a(pairs[i], sbx200jo.k(), pos - sbx200jo.j() - 1));
          key = sbx200jo.f(rawKey);
          itemValue = sbx200jo.a(pairs[i], pos + 1);
          // The type value is compared against five words; an unmatched word keeps the type set so
          // far, so "type=sales" leaves it other.
          if (SBStrUtils.__Global.StringEquals(key, "type")) {
            itemValue = sbx200jo.v(sbx200jo.f(itemValue));
            if (SBStrUtils.__Global.StringEquals(itemValue, "technical")) {
              contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
            } else if (SBStrUtils.__Global.StringEquals(itemValue, "support")) {
              contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
            } else if (SBStrUtils.__Global.StringEquals(itemValue, "administrative")) {
              contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
            } else if (SBStrUtils.__Global.StringEquals(itemValue, "billing")) {
              contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
            } else if (SBStrUtils.__Global.StringEquals(itemValue, "other")) {
              contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
            };
          } else if (SBStrUtils.__Global.StringEquals(key, "company")) {
            contact.Company = itemValue;
          } else if (SBStrUtils.__Global.StringEquals(key, "email")) {
            // email and telephone may appear several times and each occurrence adds an entry,
            // while company, givenname and surname keep only the last value given.
            contact.EmailAddresses.Add(itemValue);
          } else if (SBStrUtils.__Global.StringEquals(key, "telephone")) {
            contact.TelephoneNumbers.Add(itemValue);
          } else if (SBStrUtils.__Global.StringEquals(key, "givenname")) {
            contact.GivenName = itemValue;
          } else if (SBStrUtils.__Global.StringEquals(key, "surname")) {
            contact.SurName = itemValue;
          } else {
            // Any other key becomes an extension element. A key starting with "extension." has
            // those ten characters cut from rawKey, then the text before the last '.' is the
            // namespace and the rest the tag name. Example: "extension.urn:x.dept=Sales" gives
            // namespace "urn:x", tag "dept", content "Sales"; a key without a dot gets an empty
            // namespace.
            if (SBStrUtils.__Global.StringStartsWith(key, "extension.")) {
              rawKey = sbx200jo.a(rawKey, sbx200jo.k() + 10);
            };
            pos = SBStrUtils.__Global.StringLastIndexOf(rawKey, '.');
            if (pos >= 0) {
              tagNamespace = SBStrUtils.__Global.StringSubstring(rawKey, 0, pos);
              tagName = SBStrUtils.__Global.StringSubstring(rawKey, pos + 1);
            } else {
              tagNamespace = "";
              tagName = rawKey;
            };
            extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
            ((extension as Object) as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagName = tagName;
            ((extension as Object) as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagContent = itemValue;
            ((extension as Object) as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
            contact.Extensions.Add(extension);
          };
        };
      };
      entity.ContactPersons.Add(contact);
    };
    // Signature options apply only when the metadata's handler is a signature handler; empty
    // method strings leave the handler's own setting, while the two placement flags are always
    // written.
    if ((metadata.Handler as Object) is SBXMLSAMLCore.TElSAMLSignatureHandler) {
      tstring canonText = sigCanonicalizationMethod;
      Int32 canonLength;
      if (canonText != null) {
        canonLength = canonText.Length;
      } else {
        canonLength = 0;
      };
      if (canonLength > 0) {
        (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(sigCanonicalizationMethod);
      };
      (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = sigAfterIssuer;
      (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor = sigBeforeDescriptor;
      tstring sigMethodText = sigMethod;
      Int32 sigMethodLength;
      if (sigMethodText != null) {
        sigMethodLength = sigMethodText.Length;
      } else {
        sigMethodLength = 0;
      };
      if (sigMethodLength > 0) {
        (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(sigMethod);
      };
      tstring digestText = sigDigestMethod;
      Int32 digestLength;
      if (digestText != null) {
        digestLength = digestText.Length;
      } else {
        digestLength = 0;
      };
      if (digestLength > 0) {
        (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(sigDigestMethod);
      };
    };
  }

  /// <summary>
  /// Reports stage changes as a "Session=...;Stage=..." notification; unlike the resource handlers
  /// it fires whenever an owner exists, regardless of notifyOnOperations.
  /// </summary>
  protected void HandleChangeSessionStage(Object sender, SBSAMLServiceProvider.TElSAMLSPSession session, SBSAMLServiceProvider.TSBSAMLSPStage stage) {
    SBSAMLServiceProvider.TElSAMLSPSession spSession = session;
    if (owner != null) {
      owner.FireNotification("SAMLSessionStageChanged", "Session=" + spSession.Session + ";Stage=" + sbx200ss.a(stage));
    };
  }

  /// <summary>
  /// Reports the status text, code and redirect location for information only; the ref arguments
  /// are not changed, so the listener cannot alter the error response here.
  /// </summary>
  protected void HandleResponderError(Object sender, SBXMLSAMLProtocol.TElSAMLStatusElement status, ref Int32 statusCode, ref tstring redirectLocation) {
    if (owner != null) {
      owner.FireNotification("SAMLResponderError", "Status=" + status.TextValue + ";StatusCode=" + sbx200jo.a(statusCode) + ";RedirectLocation=" + redirectLocation);
    };
  }

  protected void HandleLogout(Object sender, SBXMLSAMLCommon.TElSAMLSession session, SBHTTPSServer.TElHTTPServerResponseParams responseParams) {
    SBSAMLServiceProvider.TElSAMLSPSession spSession = (session as object) as SBSAMLServiceProvider.TElSAMLSPSession;
    if (owner != null) {
      owner.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
    };
  }

  protected void HandleRequestPrepared(Object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request) {
  }

  /// <summary>
  /// samlAction is reset to "auto" before firing so a stale reply from an earlier notification
  /// cannot decide this request; only "accept" or "reject", in any letter case, change the flag and
  /// anything else keeps the server's own decision.
  /// </summary>
  protected void HandleRequestReceived(Object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, ref bool accept) {
    tstring xml;
    if (notifyOnOperations && !(owner == null)) {
      if ((request != null) && !(request.XMLElement == null)) {
        xml = request.XMLElement.OuterXML;
      } else {
        xml = "";
      };
      notificationLock.WaitToWrite();
      try {
        samlAction = "auto";
        owner.FireNotification("SAMLRequestReceived", xml);
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "accept")) {
          accept = true;
        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "reject")) {
          accept = false;
        };
      } finally {
        notificationLock.Done();
      };
    };
  }

  /// <summary>
  /// Same reply protocol as HandleRequestReceived, applied to incoming status responses; an absent
  /// response or XML element is reported as an empty string.
  /// </summary>
  protected void HandleResponseReceived(Object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, ref bool accept) {
    tstring xml;
    if (notifyOnOperations && !(owner == null)) {
      if ((response != null) && !(response.XMLElement == null)) {
        xml = response.XMLElement.OuterXML;
      } else {
        xml = "";
      };
      notificationLock.WaitToWrite();
      try {
        samlAction = "auto";
        owner.FireNotification("SAMLResponseReceived", xml);
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "accept")) {
          accept = true;
        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "reject")) {
          accept = false;
        };
      } finally {
        notificationLock.Done();
      };
    };
  }

  protected void HandleResponsePrepared(Object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response) {
    if (notifyOnOperations && !(owner == null)) {
      owner.FireNotification("SAMLResponsePrepared", response.TextValue);
    };
  }

  protected void HandleBindingXMLPrepared(Object sender, tstring xml) {
    if (notifyOnOperations && !(owner == null)) {
      owner.FireNotification("SAMLRequestPrepared", xml);
    };
  }

  protected void HandleBeforeBindingUse(Object sender, SBXMLSAMLBind.TElSAMLBinding binding, SBXMLSAMLCommon.TSBSAMLBindingMode mode) {
  }

  protected void HandleResponseStatusCode(Object sender, ref Int32 statusCode, ref tstring statusMessage, ref bool handled) {
  }
  // Internal routines
  protected void ApplyCertificates() {
    if (signingCertHolder != null) {
      server.SigningCertificate = signingCertHolder.NativeCertificate;
    };
    if (encryptionCertHolder != null) {
      server.EncryptionCertificate = encryptionCertHolder.NativeCertificate;
    };
    if (metaSigningCertHolder != null) {
      server.MetaSigningCertificate = metaSigningCertHolder.NativeCertificate;
    };
  }

  /// <summary>
  /// Registers each configured IdP endpoint with the server; an empty or null setting adds nothing.
  /// Each setting is "binding|location" or just a location, decoded by ParseEndpoint, which resets
  /// the shared binding value on every call so one endpoint's binding cannot carry over to the
  /// next.
  /// </summary>
  protected void AddIDPEndpoints() {
    sbx200ft.BindingInfo binding;
    SBXMLSAMLMetadata.TElSAMLEndpoint endpoint;
    tstring location;
    sbx200ft.BindingInfo initial;
    initial = new sbx200ft.BindingInfo();
    binding = initial;
    tstring ssoText = idpSSO;
    Int32 ssoLength;
    if (ssoText != null) {
      ssoLength = ssoText.Length;
    } else {
      ssoLength = 0;
    };
    if (ssoLength > 0) {
      location = ParseEndpoint(ref binding, idpSSO);
      endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
      endpoint.Location = location;
      endpoint.Binding = (short)binding.Binding;
      server.AddIDPSingleSignOnService(endpoint);
    };
    tstring slsText = idpSLS;
    Int32 slsLength;
    if (slsText != null) {
      slsLength = slsText.Length;
    } else {
      slsLength = 0;
    };
    if (slsLength > 0) {
      location = ParseEndpoint(ref binding, idpSLS);
      endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
      endpoint.Location = location;
      endpoint.Binding = (short)binding.Binding;
      server.AddIDPSingleLogoutService(endpoint);
    };
    tstring arsText = idpARS;
    Int32 arsLength;
    if (arsText != null) {
      arsLength = arsText.Length;
    } else {
      arsLength = 0;
    };
    if (arsLength > 0) {
      location = ParseEndpoint(ref binding, idpARS);
      endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
      endpoint.Location = location;
      endpoint.Binding = (short)binding.Binding;
      server.AddIDPArtifactResolutionService(endpoint);
    };
    tstring aqsText = idpAQS;
    Int32 aqsLength;
    if (aqsText != null) {
      aqsLength = aqsText.Length;
    } else {
      aqsLength = 0;
    };
    if (aqsLength > 0) {
      location = ParseEndpoint(ref binding, idpAQS);
      endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
      endpoint.Location = location;
      endpoint.Binding = (short)binding.Binding;
      server.AddIDPAttributeQueryService(endpoint);
    };
  }

  public bool h() {
    Boolean result = server.Active;
    return result;
  }

  public tstring j() {
    tstring result = diskAdapter.BasePath;
    return result;
  }

  public void a(tstring value) {
    diskAdapter.BasePath = value;
  }

  public tstring k() {
    tstring result = server.Host;
    return result;
  }

  public void b(tstring value) {
    server.Host = value;
  }

  public tstring m() {
    tstring result = server.URL;
    return result;
  }

  public void c(tstring value) {
    server.URL = value;
  }

  /// <summary>
  /// Joins the server's protected resources with ';' and removes the final separator. Example: "/a"
  /// and "/b" give "/a;/b;", then "/a;/b".
  /// </summary>
  public tstring n() {
    Int32 i;
    tstring result = "";
    Int32 last = server.ProtectedResources.Count - 1;
    i = 0;
    if (i <= last) {
      last++;
      do {
        result = result + server.ProtectedResources[i] + ";";
        i++;
      } while (i != last);
    };
    tstring text = result;
    tstring measured = result;
    Int32 length;
    if (result != null) {
      length = measured.Length;
    } else {
      length = 0;
    };
    result = SBStrUtils.__Global.StringRemove(text, length - 1);
    return result;
  }

  /// <summary>
  /// Accepts ',' as well as ';' as a separator by turning commas into semicolons first; the
  /// previous list is cleared, so the value replaces rather than extends it. Example: "/a,/b;/c"
  /// gives three entries.
  /// </summary>
  public void d(tstring value) {
    tstring normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
    tstring[] items = SBStrUtils.__Global.StringSplit(normalized, ';', true);
    server.ProtectedResources.Clear();
    if (items != null) {
      for (Int32 i = 0; i < items.Length; i = (Int32)(i + 1)) {
        server.ProtectedResources.Add(items[i]);
      };
    };
  }

  public Int32 o() {
    Int32 result = server.Port;
    return result;
  }

  public void a(Int32 value) {
    server.Port = value;
  }

  public sbx200u p() {
    sbx200u result = serverCertificates;
    return result;
  }

  /// <summary>
  /// Setting the same list or the internal list itself does nothing. A non-null value is handed to
  /// serverCertList.c and the property then refers to the internal list, not to the argument; null
  /// clears the internal list and makes the property return null.
  /// </summary>
  public void a(sbx200u value) {
    if (((value as Object) != (serverCertificates as Object)) && ((value as Object) != (serverCertList as Object))) {
      if (value != null) {
        serverCertList.c((value as Object) as sbx200jp);
        serverCertificates = serverCertList;
      } else {
        serverCertList.Clear();
        serverCertificates = null;
      };
    };
  }

  public sbx200u r() {
    sbx200u result = signingChain;
    return result;
  }

  /// <summary>
  /// Same rules as the server certificate setter, applied to the signing chain list.
  /// </summary>
  public void b(sbx200u value) {
    if (((value as Object) != (signingChain as Object)) && ((value as Object) != (signingChainList as Object))) {
      if (value != null) {
        signingChainList.c((value as Object) as sbx200jp);
        signingChain = signingChainList;
      } else {
        signingChainList.Clear();
        signingChain = null;
      };
    };
  }

  public sbx200w s() {
    sbx200w result = signingCertificate;
    return result;
  }

  /// <summary>
  /// A non-null value is handed to the holder's j method and the property then returns the holder;
  /// null invalidates the holder's native certificate, if any, and makes the property null while
  /// the holder object remains.
  /// </summary>
  public void a(sbx200w value) {
    if ((value as Object) != (signingCertificate as Object)) {
      if (value != null) {
        signingCertHolder.j((value as Object) as sbx200hl);
        signingCertificate = signingCertHolder;
      } else {
        if (signingCertHolder.NativeCertificate != null) {
          signingCertHolder.NativeCertificate.Invalidate();
        };
        signingCertificate = null;
      };
    };
  }

  public sbx200w t() {
    sbx200w result = encryptionCertificate;
    return result;
  }

  public void b(sbx200w value) {
    if ((value as Object) != (encryptionCertificate as Object)) {
      if (value != null) {
        encryptionCertHolder.j((value as Object) as sbx200hl);
        encryptionCertificate = encryptionCertHolder;
      } else {
        if (encryptionCertHolder.NativeCertificate != null) {
          encryptionCertHolder.NativeCertificate.Invalidate();
        };
        encryptionCertificate = null;
      };
    };
  }

  public sbx200w u() {
    sbx200w result = metaSigningCertificate;
    return result;
  }

  public void c(sbx200w value) {
    if ((value as Object) != (metaSigningCertificate as Object)) {
      if (value != null) {
        metaSigningCertHolder.j((value as Object) as sbx200hl);
        metaSigningCertificate = metaSigningCertHolder;
      } else {
        if (metaSigningCertHolder.NativeCertificate != null) {
          metaSigningCertHolder.NativeCertificate.Invalidate();
        };
        metaSigningCertificate = null;
      };
    };
  }

  public tstring v() {
    tstring result = server.MetadataURL;
    return result;
  }

  public void e(tstring value) {
    server.MetadataURL = value;
  }

  public Boolean w() {
    Boolean result = server.SignMetadata;
    return result;
  }

  public void a(Boolean value) {
    server.SignMetadata = value;
  }

  public Boolean x() {
    Boolean result = server.UseTLS;
    return result;
  }

  public void b(Boolean value) {
    server.UseTLS = value;
  }

  public tstring y() {
    tstring result = server.AssertionConsumerService;
    return result;
  }

  public void f(tstring value) {
    server.AssertionConsumerService = value;
  }

  public tstring z() {
    tstring result = server.SingleLogoutService;
    return result;
  }

  public void g(tstring value) {
    server.SingleLogoutService = value;
  }

  public tstring aa() {
    tstring result = server.ArtifactResolutionService;
    return result;
  }

  public void h(tstring value) {
    server.ArtifactResolutionService = value;
  }

  public tstring ab() {
    tstring result = server.LogoutPage;
    return result;
  }

  public void i(tstring value) {
    server.LogoutPage = value;
  }

  public tstring ac() {
    tstring result = server.Issuer;
    return result;
  }

  public void j(tstring value) {
    server.Issuer = value;
  }

  public Boolean ad() {
    Boolean result = server.SignAuthnRequests;
    return result;
  }

  public void c(Boolean value) {
    server.SignAuthnRequests = value;
  }

  public Boolean ae() {
    Boolean result = server.SignLogoutRequests;
    return result;
  }

  public void d(Boolean value) {
    server.SignLogoutRequests = value;
  }

  public Boolean af() {
    Boolean result = server.SignArtifactResolveRequests;
    return result;
  }

  public void e(Boolean value) {
    server.SignArtifactResolveRequests = value;
  }

  public tstring ag() {
    tstring result = server.RedirectOnLogoutPage;
    return result;
  }

  public void k(tstring value) {
    server.RedirectOnLogoutPage = value;
  }

  public Int32 ah() {
    Int32 result = sbx200ss.c(server.SPToIDPBinding);
    return result;
  }

  public void b(Int32 value) {
    server.SPToIDPBinding = sbx200ss.f(value);
  }

  public Int32 ai() {
    Int32 result = sbx200ss.c(server.PreferredIDPToSPBinding);
    return result;
  }

  public void c(Int32 value) {
    server.PreferredIDPToSPBinding = sbx200ss.f(value);
  }

  public tstring aj() {
    tstring result = sbx200ss.d(server.SingleLogoutServiceBindings);
    return result;
  }

  public void l(tstring value) {
    server.SingleLogoutServiceBindings = sbx200ss.d(value);
  }

  public tstring al() {
    tstring result = sbx200ss.d(server.AssertionConsumerServiceBindings);
    return result;
  }

  public void m(tstring value) {
    server.AssertionConsumerServiceBindings = sbx200ss.d(value);
  }

  public Int32 am() {
    Int32 result = errorOrigin;
    return result;
  }

  public void d(Int32 value) {
    errorOrigin = value;
  }

  public Int32 ao() {
    Int32 result = errorSeverity;
    return result;
  }

  public void e(Int32 value) {
    errorSeverity = value;
  }

  public sbx200af @as() {
    sbx200af result = socketSettings;
    return result;
  }

  public sbx200ag at() {
    sbx200ag result = tlsSettings;
    return result;
  }

  public sbx200ab au() {
    sbx200ab result = externalCrypto;
    return result;
  }

  public Boolean av() {
    Boolean result = dualStack;
    return result;
  }

  public void f(Boolean value) {
    dualStack = value;
  }

  /// <summary>
  /// Reads a setting by name, formatting each value through the ou registration object; names not
  /// listed here, including those of the base class, are passed to base.cb.
  /// </summary>
  protected override tstring cb(tstring name) {
    sbx200ft self = this;
    tstring result;
    if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.SendBufferSize);
    } else if (SBStrUtils.__Global.StringEquals(name, "ServerName", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.ServerName);
    } else if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.MaxIssueInstantTimeDiff);
    } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.PortRangeFrom);
    } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.PortRangeTo);
    } else if (SBStrUtils.__Global.StringEquals(name, "BoundPort", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.BoundPort);
    } else if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.SessionTTL);
    } else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.SessionTimeout);
    } else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.HandshakeTimeout);
    } else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(tempPath);
    } else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) {
      // Goes through the DualStack property so the value read matches what the property getter
      // reports.
      result = ((sbx200kg.li)sbx200ft.ou.a).a(self.DualStack);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(organizationName);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(organizationDisplayName);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(organizationURL);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(organizationLang);
    } else if (SBStrUtils.__Global.StringEquals(name, "UseZeroIndexForDefaultServices", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.UseZeroIndexForDefaultServices);
    } else if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(contactPerson);
    } else if (SBStrUtils.__Global.StringEquals(name, "AttributeConsumingService", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(attributeConsumingService);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(sigCanonicalizationMethod);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(sigAfterIssuer);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigBeforeDescriptor", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(sigBeforeDescriptor);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(sigMethod);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(sigDigestMethod);
    } else if (SBStrUtils.__Global.StringEquals(name, "WantAssertionsSigned", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.WantAssertionsSigned);
    } else if (SBStrUtils.__Global.StringEquals(name, "SignatureAlgorithm", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(server.SignatureAlgorithm);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPSSO", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(idpSSO);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPSLS", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(idpSLS);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPARS", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(idpARS);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPAQS", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(idpAQS);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLAction", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(samlAction);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceProtected", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(samlResourceProtected);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceSpecial", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(samlResourceSpecial);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLBuffer", true)) {
      // SAMLBuffer and SAMLString read the same bytes, one in the form produced by sbx200jo.b and
      // the other decoded as UTF-8 text.
      result = ((sbx200kg.li)sbx200ft.ou.a).a(sbx200jo.b(samlBuffer, 0, samlBuffer != null ? samlBuffer.Length : 0));
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLString", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(SBStrUtils.__Global.UTF8ToStr(samlBuffer));
    } else if (SBStrUtils.__Global.StringEquals(name, "NotifyOnOperations", true)) {
      result = ((sbx200kg.li)sbx200ft.ou.a).a(notifyOnOperations);
    } else {
      result = base.cb(name);
    };
    return result;
  }

  /// <summary>
  /// Writes a setting by name; numeric and boolean conversions receive the current value as a
  /// fallback for text that does not convert, so such text leaves the setting unchanged. BoundPort
  /// can be read but has no case here and falls through to base.cc.
  /// </summary>
  protected override void cc(tstring name, tstring value) {
    sbx200ft self = this;
    if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true)) {
      server.SendBufferSize = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.SendBufferSize);
    } else if (SBStrUtils.__Global.StringEquals(name, "ServerName", true)) {
      server.ServerName = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true)) {
      server.MaxIssueInstantTimeDiff = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.MaxIssueInstantTimeDiff);
    } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true)) {
      server.PortRangeFrom = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.PortRangeFrom);
    } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true)) {
      server.PortRangeTo = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.PortRangeTo);
    } else if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true)) {
      server.SessionTTL = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.SessionTTL);
    } else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) {
      server.SessionTimeout = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.SessionTimeout);
    } else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true)) {
      server.HandshakeTimeout = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.HandshakeTimeout);
    } else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
      tempPath = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) {
      self.DualStack = ((sbx200kg.li)sbx200ft.ou.a).a(value, self.DualStack);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) {
      organizationName = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) {
      organizationDisplayName = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) {
      organizationURL = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) {
      organizationLang = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "UseZeroIndexForDefaultServices", true)) {
      server.UseZeroIndexForDefaultServices = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.UseZeroIndexForDefaultServices);
    } else if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) {
      contactPerson = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "AttributeConsumingService", true)) {
      attributeConsumingService = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true)) {
      sigCanonicalizationMethod = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true)) {
      // Unlike the other flags, the two signature placement flags fall back to true rather than to
      // their current value when the text does not convert.
      sigAfterIssuer = ((sbx200kg.li)sbx200ft.ou.a).a(value, true);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigBeforeDescriptor", true)) {
      sigBeforeDescriptor = ((sbx200kg.li)sbx200ft.ou.a).a(value, true);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true)) {
      sigMethod = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true)) {
      sigDigestMethod = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "WantAssertionsSigned", true)) {
      server.WantAssertionsSigned = ((sbx200kg.li)sbx200ft.ou.a).a(value, server.WantAssertionsSigned);
    } else if (SBStrUtils.__Global.StringEquals(name, "SignatureAlgorithm", true)) {
      server.SignatureAlgorithm = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPSSO", true)) {
      idpSSO = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPSLS", true)) {
      idpSLS = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPARS", true)) {
      idpARS = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "IDPAQS", true)) {
      idpAQS = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLAction", true)) {
      samlAction = sbx200ft.ou.a.b(value);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceProtected", true)) {
      samlResourceProtected = ((sbx200kg.li)sbx200ft.ou.a).a(value, samlResourceProtected);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceSpecial", true)) {
      samlResourceSpecial = ((sbx200kg.li)sbx200ft.ou.a).a(value, samlResourceSpecial);
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLBuffer", true)) {
      samlBuffer = sbx200jo.e(sbx200ft.ou.a.b(value));
    } else if (SBStrUtils.__Global.StringEquals(name, "SAMLString", true)) {
      samlBuffer = SBStrUtils.__Global.StrToUTF8(sbx200ft.ou.a.b(value));
    } else if (SBStrUtils.__Global.StringEquals(name, "NotifyOnOperations", true)) {
      notifyOnOperations = ((sbx200kg.li)sbx200ft.ou.a).a(value, notifyOnOperations);
    } else {
      base.cc(name, value);
    };
  }

  /// <summary>
  /// Builds every helper before subscribing handlers, so events raised once the server runs always
  /// find the session manager, cache, disk adapter and certificate holders in place.
  /// </summary>
  public sbx200ft(Object component, Object parameter) : base(component, parameter) {
    if (component is sbx200fs) {
      owner = (sbx200fs)(component);
    };
    SBXMLSAMLCore.__Global.Initialize();
    tempPath = "";
    dualStack = false;
    errorSeverity = 1;
    // The session manager and one-time-use cache are attached to the server here; ax relies on
    // this same session manager when it resets cached metadata.
    sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
    oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
    diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
    // Each exposed certificate reference starts out pointing at its owned list or holder, so the
    // properties are non-null until explicitly set to null.
    serverCertList = new sbx200u();
    serverCertificates = serverCertList;
    serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
    signingChainList = new sbx200u();
    signingChain = signingChainList;
    signingChainStorage = new SBCustomCertStorage.TElMemoryCertStorage();
    server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
    server.SessionManager = sessionManager;
    server.AssertionsOneTimeUseCache = oneTimeUseCache;
    signingCertHolder = new sbx200w();
    signingCertificate = signingCertHolder;
    metaSigningCertHolder = new sbx200w();
    metaSigningCertificate = metaSigningCertHolder;
    encryptionCertHolder = new sbx200w();
    encryptionCertificate = encryptionCertHolder;
    server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(this.HandleAccept);
    server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(this.HandleConnect);
    server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(this.HandleDisconnect);
    server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(this.HandleResourceRequested);
    server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(this.HandleResourceOpen);
    server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(this.HandleResourceRead);
    server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(this.HandleResourceClose);
    server.OnSSLError += new SBUtils.TSBErrorEvent(this.HandleSSLError);
    // Create and destroy share one handler, which uses the session stage to tell the two apart.
    server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSession);
    server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSession);
    server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(this.HandleMetadataPrepared);
    server.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(this.HandleChangeSessionStage);
    server.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(this.HandleResponderError);
    server.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(this.HandleLogout);
    server.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(this.HandleRequestPrepared);
    server.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(this.HandleRequestReceived);
    server.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(this.HandleResponseReceived);
    server.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(this.HandleResponsePrepared);
    server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(this.HandleBindingXMLPrepared);
    server.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(this.HandleBeforeBindingUse);
    server.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(this.HandleResponseStatusCode);
    socketSettings = new sbx200af();
    tlsSettings = new sbx200m2();
    externalCrypto = new sbx200ab();
    // Empty signature strings mean HandleMetadataPrepared leaves the signature handler's own
    // methods alone; sigAfterIssuer starts true to match the fallback cc uses.
    sigCanonicalizationMethod = "";
    sigAfterIssuer = true;
    sigBeforeDescriptor = false;
    sigMethod = "";
    sigDigestMethod = "";
    notificationLock = new SBSharedResource.TElSharedResource();
    notifyOnOperations = false;
    idpSSO = "";
    idpSLS = "";
    idpARS = "";
    idpAQS = "";
    samlAction = "";
    samlResourceProtected = false;
    samlResourceSpecial = false;
    samlBuffer = sbx200jo.h();
    sbx200k8.a().j();
  }

  /// <summary>
  /// Passes each helper object this instance created through sbx200jo.a by reference and stores
  /// what comes back, then lets the base finish; the server is handled first so it goes before the
  /// objects it uses.
  /// </summary>
  public override void cj() {
    Object obj = server as Object;
    sbx200jo.a(ref obj);
    server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)(obj);
    obj = sessionManager as Object;
    sbx200jo.a(ref obj);
    sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)(obj);
    obj = oneTimeUseCache as Object;
    sbx200jo.a(ref obj);
    oneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache)(obj);
    obj = serverCertStorage as Object;
    sbx200jo.a(ref obj);
    serverCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)(obj);
    obj = serverCertList as Object;
    sbx200jo.a(ref obj);
    serverCertList = (sbx200u)(obj);
    obj = signingChainStorage as Object;
    sbx200jo.a(ref obj);
    signingChainStorage = (SBCustomCertStorage.TElMemoryCertStorage)(obj);
    obj = signingChainList as Object;
    sbx200jo.a(ref obj);
    signingChainList = (sbx200u)(obj);
    obj = signingCertHolder as Object;
    sbx200jo.a(ref obj);
    signingCertHolder = (sbx200w)(obj);
    obj = encryptionCertHolder as Object;
    sbx200jo.a(ref obj);
    encryptionCertHolder = (sbx200w)(obj);
    obj = metaSigningCertHolder as Object;
    sbx200jo.a(ref obj);
    metaSigningCertHolder = (sbx200w)(obj);
    obj = diskAdapter as Object;
    sbx200jo.a(ref obj);
    diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)(obj);
    obj = socketSettings as Object;
    sbx200jo.a(ref obj);
    socketSettings = (sbx200af)(obj);
    obj = tlsSettings as Object;
    sbx200jo.a(ref obj);
    tlsSettings = (sbx200m2)(obj);
    obj = externalCrypto as Object;
    sbx200jo.a(ref obj);
    externalCrypto = (sbx200ab)(obj);
    obj = notificationLock as Object;
    sbx200jo.a(ref obj);
    notificationLock = (SBSharedResource.TElSharedResource)(obj);
    base.cj();
  }

  /// <summary>
  /// Static entry points that pass the shared ou instance to the registration methods b and a.
  /// </summary>
  public static void e() {
    b(sbx200ft.ou.a);
  }

  public static void c() {
    a(sbx200ft.ou.a);
  }

  /// <summary>
  /// Applies the current certificates first so the saved metadata matches the configured signing
  /// and encryption certificates; any exception is passed to sbx200ki.a with a message instead of
  /// propagating from here.
  /// </summary>
  public void n(tstring fileName) {
    sbx200ft self = this;
    try {
      self.ApplyCertificates();
      server.SaveMetadata(fileName);
    } catch (Exception ex) {
      sbx200ki.a(ex, "Failed to save the SAMP SP metadata to a file");
    };
  }

  /// <summary>
  /// Loads IdP metadata into the server; certificates are not applied because loading does not
  /// depend on them. Failures go to sbx200ki.a.
  /// </summary>
  public void o(tstring fileName) {
    try {
      server.LoadIDPMetadata(fileName);
    } catch (Exception ex) {
      sbx200ki.a(ex, "Failed to load the SAMP IdP metadata from a file");
    };
  }

  public void a(Stream stream) {
    sbx200ft self = this;
    try {
      try {
        self.ApplyCertificates();
        server.SaveMetadata(stream);
      } catch (Exception ex) {
        sbx200ki.a(ex, "Failed to save the SAMP SP metadata to a file");
      };
    } finally {
    };
  }

  public void b(Stream stream) {
    try {
      try {
        server.LoadIDPMetadata(stream);
      } catch (Exception ex) {
        sbx200ki.a(ex, "Failed to load the SAMP IdP metadata from a file");
      };
    } finally {
    };
  }

  /// <summary>
  /// Starts the server. The order matters: preconditions are checked, cached metadata is reset,
  /// TLS, socket and certificate settings are pushed, IdP endpoints and the protected resource list
  /// are filled, and only then is the server activated.
  /// </summary>
  public void ax() {
    sbx200ft self = this;
    tstring basePath = diskAdapter.BasePath;
    Int32 basePathLength;
    if (basePath != null) {
      basePathLength = basePath.Length;
    } else {
      basePathLength = 0;
    };
    // A base directory is required because resources are served through the disk adapter;
    // sbx200jo.b is called with an error code and message when it is empty, and again when the
    // server is already active.
    if (basePathLength == 0) {
      sbx200jo.b(30408707, "Base directory property is not set");
    };
    if (server.Active) {
      sbx200jo.b(1048579, "The server is already in active state");
    };
    // The metadata cache is reset under the session manager's lock so a session thread cannot read
    // it while it is being cleared.
    sessionManager.Lock();
    try {
      sessionManager.ResetCachedMetadata();
    } finally {
      sessionManager.Unlock();
    };
    tlsSettings.a(((server as Object) as SBSSLServer.TElSimpleSSLServer));
    server.UseIPv6 = socketSettings.UseIPv6;
    server.SocketSettings.DualStack = dualStack;
    // Certificate lists are copied into the memory storages and attached only when they hold
    // entries; an empty list leaves the server's storage as it was.
    if ((serverCertList != null) && (serverCertList.m() > 0)) {
      sbx200kk.a(serverCertList, ((serverCertStorage as Object) as SBCustomCertStorage.TElCustomCertStorage), true);
      server.CertStorage = serverCertStorage;
    };
    if ((signingChainList != null) && (signingChainList.m() > 0)) {
      sbx200kk.a(signingChainList, ((signingChainStorage as Object) as SBCustomCertStorage.TElCustomCertStorage), true);
      server.SigningCertStorage = signingChainStorage;
    };
    self.ApplyCertificates();
    self.AddIDPEndpoints();
    // Gives the base class's a method a chance to act on the disk adapter before it is enumerated
    // and used for serving.
    self.a(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", (diskAdapter as Object));
    // With no protected resources configured, every entry in the base directory whose FileType is
    // 1 is protected. Paths get forward slashes and a leading slash, so "docs\\a.html" becomes
    // "/docs/a.html". A failed listing is reported through sbx200jo.b with the adapter's result
    // code.
    if (server.ProtectedResources.Count == 0) {
      SBCustomFSAdapter.TElVFSEntryInformationList entries;
      SBCustomFSAdapter.TElVFSEntryInformation entry;
      Int32 result = diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
      if (result != 0) {
        sbx200jo.b(result, "Failed to list the base directory");
      };
      Int32 i;
      tstring path;
      Int32 last = entries.Count - 1;
      i = 0;
      if (i <= last) {
        last++;
        do {
          entry = entries[i];
          if ((int)entry.FileType == 1) {
            path = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
            if (!SBStrUtils.__Global.StringStartsWith(path, "/")) {
              path = "/" + path;
            };
            server.ProtectedResources.Add(path);
          };
          i++;
        } while (i != last);
      };
    };
    // The server object is offered to the base class's a method just before activation, and a
    // failed activation is reported through sbx200ki.a with its own message.
    try {
      self.a(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", (server as Object));
      server.Active = true;
    } catch (Exception ex) {
      sbx200ki.a(ex, "Failed to start the server");
    };
  }

  /// <summary>
  /// Deactivates only if active, and clears both certificate storages in finally so they are
  /// emptied even when stopping fails, letting the next ax reload them from the lists.
  /// </summary>
  public void ay() {
    try {
      if (server.Active) {
        try {
          server.Active = false;
        } catch (Exception ex) {
          sbx200ki.a(ex, "Failed to stop the server");
        };
      };
    } finally {
      serverCertStorage.Clear();
      signingChainStorage.Clear();
    };
  }
  // Properties
  public Boolean Active {
    get {
      sbx200ft self = this;
      return self.h();
    }
  }

  public tstring BaseDir {
    get {
      sbx200ft self = this;
      return self.j();
    }

    set {
      sbx200ft self = this;
      self.a(value);
    }
  }

  public tstring ProtectedResources {
    get {
      sbx200ft self = this;
      return self.n();
    }

    set {
      sbx200ft self = this;
      self.d(value);
    }
  }

  public tstring URL {
    get {
      sbx200ft self = this;
      return self.m();
    }

    set {
      sbx200ft self = this;
      self.c(value);
    }
  }

  public tstring Host {
    get {
      sbx200ft self = this;
      return self.k();
    }

    set {
      sbx200ft self = this;
      self.b(value);
    }
  }

  public Int32 Port {
    get {
      sbx200ft self = this;
      return self.o();
    }

    set {
      sbx200ft self = this;
      self.a(value);
    }
  }

  public Boolean UseTLS {
    get {
      sbx200ft self = this;
      return self.x();
    }

    set {
      sbx200ft self = this;
      self.b(value);
    }
  }

  public tstring MetadataURL {
    get {
      sbx200ft self = this;
      return self.v();
    }

    set {
      sbx200ft self = this;
      self.e(value);
    }
  }

  public Boolean SignMetadata {
    get {
      sbx200ft self = this;
      return self.w();
    }

    set {
      sbx200ft self = this;
      self.a(value);
    }
  }

  public tstring AssertionConsumerService {
    get {
      sbx200ft self = this;
      return self.y();
    }

    set {
      sbx200ft self = this;
      self.f(value);
    }
  }

  public tstring SingleLogoutService {
    get {
      sbx200ft self = this;
      return self.z();
    }

    set {
      sbx200ft self = this;
      self.g(value);
    }
  }

  public tstring ArtifactResolutionService {
    get {
      sbx200ft self = this;
      return self.aa();
    }

    set {
      sbx200ft self = this;
      self.h(value);
    }
  }

  public tstring LogoutPage {
    get {
      sbx200ft self = this;
      return self.ab();
    }

    set {
      sbx200ft self = this;
      self.i(value);
    }
  }

  public tstring Issuer {
    get {
      sbx200ft self = this;
      return self.ac();
    }

    set {
      sbx200ft self = this;
      self.j(value);
    }
  }

  public tstring RedirectOnLogoutPage {
    get {
      sbx200ft self = this;
      return self.ag();
    }

    set {
      sbx200ft self = this;
      self.k(value);
    }
  }

  public Boolean SignAuthnRequests {
    get {
      sbx200ft self = this;
      return self.ad();
    }

    set {
      sbx200ft self = this;
      self.c(value);
    }
  }

  public Boolean SignLogoutRequests {
    get {
      sbx200ft self = this;
      return self.ae();
    }

    set {
      sbx200ft self = this;
      self.d(value);
    }
  }

  public Boolean SignArtifactResolveRequests {
    get {
      sbx200ft self = this;
      return self.af();
    }

    set {
      sbx200ft self = this;
      self.e(value);
    }
  }

  public Int32 SPToIDPBinding {
    get {
      sbx200ft self = this;
      return self.ah();
    }

    set {
      sbx200ft self = this;
      self.b(value);
    }
  }

  public Int32 PreferredIDPToSPBinding {
    get {
      sbx200ft self = this;
      return self.ai();
    }

    set {
      sbx200ft self = this;
      self.c(value);
    }
  }

  public tstring SingleLogoutServiceBindings {
    get {
      sbx200ft self = this;
      return self.aj();
    }

    set {
      sbx200ft self = this;
      self.l(value);
    }
  }

  public tstring AssertionConsumerServiceBindings {
    get {
      sbx200ft self = this;
      return self.al();
    }

    set {
      sbx200ft self = this;
      self.m(value);
    }
  }

  public sbx200u ServerCertificates {
    get {
      sbx200ft self = this;
      return self.p();
    }

    set {
      sbx200ft self = this;
      self.a(value);
    }
  }

  public sbx200u SigningChain {
    get {
      sbx200ft self = this;
      return self.r();
    }

    set {
      sbx200ft self = this;
      self.b(value);
    }
  }

  public sbx200w SigningCertificate {
    get {
      sbx200ft self = this;
      return self.s();
    }

    set {
      sbx200ft self = this;
      self.a(value);
    }
  }

  public sbx200w EncryptionCertificate {
    get {
      sbx200ft self = this;
      return self.t();
    }

    set {
      sbx200ft self = this;
      self.b(value);
    }
  }

  public sbx200w MetaSigningCertificate {
    get {
      sbx200ft self = this;
      return self.u();
    }

    set {
      sbx200ft self = this;
      self.c(value);
    }
  }

  public Int32 ErrorOrigin {
    get {
      sbx200ft self = this;
      return self.am();
    }

    set {
      sbx200ft self = this;
      self.d(value);
    }
  }

  public Int32 ErrorSeverity {
    get {
      sbx200ft self = this;
      return self.ao();
    }

    set {
      sbx200ft self = this;
      self.e(value);
    }
  }

  public sbx200af SocketSettings {
    get {
      sbx200ft self = this;
      return self.@as();
    }
  }

  public sbx200ag TLSSettings {
    get {
      sbx200ft self = this;
      return self.at();
    }
  }

  public sbx200ab ExternalCrypto {
    get {
      sbx200ft self = this;
      return self.au();
    }
  }

  /// <summary>
  /// Protected and marked with sbx200ji; cb and cc read and write it under the DualStack name, and
  /// ax copies the stored value into the server's socket settings.
  /// </summary>
  [sbx200ji]
  protected Boolean DualStack {
    get {
      sbx200ft self = this;
      return self.av();
    }
    set {
      sbx200ft self = this;
      self.f(value);
    }
  }

  public override sbx200t.lj cd() {
    return sbx200ft.ou.a;
  }

  public static new void b(sbx200t.lj registration) {
    sbx200t.b(registration);
  }

  public static new void a(sbx200t.lj registration) {
    sbx200t.a(registration);
  }
  // Auxiliary routines
  private static tstring ParseEndpoint(ref sbx200ft.BindingInfo info, tstring text) {
    info.Binding = 8;
    Int32 pos;
    tstring bindingName, location;
    tstring result = text;
    pos = SBStrUtils.__Global.StringIndexOf(text, '|');
    if (pos >= 0) {
      bindingName = SBStrUtils.__Global.StringSubstring(text, 0, pos - 0);
      location = SBStrUtils.__Global.StringSubstring(text, pos + 1);
      try {
        info.Binding = sbx200ss.c(bindingName);
        result = location;
      } catch (Exception) {
      };
    };
    return result;
  }

  /// <summary>
  /// Registration object for this type: the static constructor creates the single instance a, cf
  /// creates new instances for a component, and cg and ch register or unregister through the static
  /// methods.
  /// </summary>
  public new class ou : sbx200kg.li {
    public static readonly sbx200ft.ou a;
    protected ou() : base() {
    }

    static ou() {
      a = new sbx200ft.ou();
    }

    public override Type ce() {
      return typeof(sbx200ft);
    }

    public override Object cf(Object component, Object parameter) {
      return new sbx200ft(component, parameter);
    }

    public override void cg() {
      sbx200ft.b(this);
    }

    public override void ch() {
      sbx200ft.a(this);
    }
  }

  /// <summary>
  /// Carries the binding value out of ParseEndpoint by ref alongside the returned location.
  /// </summary>
  private struct BindingInfo {
    public Int32 Binding;
  }
}
