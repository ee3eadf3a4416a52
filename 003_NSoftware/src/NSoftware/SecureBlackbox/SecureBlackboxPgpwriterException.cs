/*
 * Declares the exception type for the PGP writer and the argument classes for its events. Each
 * argument class keeps its values in internal fields set from within the assembly. Most values are
 * exposed read-only, and only the members a handler can answer with are writable, such as
 * SignedData, Passphrase, Skip, Cancel and the intercept Charset.
 */
namespace nsoftware.SecureBlackbox;

using System;
using System.ComponentModel;
using System.ComponentModel.Design;


[System.Serializable]
public class SecureBlackboxPgpwriterException : SecureBlackboxException
{
    public SecureBlackboxPgpwriterException() : base() { }

    public SecureBlackboxPgpwriterException(string msg)
      : base(msg)
    {
    }

    public SecureBlackboxPgpwriterException(string msg, Exception e)
      : base(msg, e)
    {
    }

    internal SecureBlackboxPgpwriterException(sbx200n e)
      : base(e)
    {
    }
}

public class PgpwriterSupercoreInterceptEventArgs : EventArgs
{
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal Object _obj;

    public int OpId { get { return _opId; } }

    public string Id { get { return _id; } }

    public Object Obj { get { return _obj; } }

    /// <summary>
    /// Unlike the other argument classes, Charset here is a public read-write property rather than
    /// an internal field.
    /// </summary>
    public string Charset { get { return _charset; } set { _charset = value; } }
}
public class PgpwriterErrorEventArgs : EventArgs
{
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode { get { return _ErrorCode; } }

    public string Description { get { return _Description; } }
}
public class PgpwriterExternalSignEventArgs : EventArgs
{
    internal string Charset;
    internal string _OperationId;
    internal string _HashAlgorithm;
    internal string _Pars;
    internal string _Data;
    internal string _SignedData;

    public string OperationId { get { return _OperationId; } }

    public string HashAlgorithm { get { return _HashAlgorithm; } }

    public string Pars { get { return _Pars; } }

    public string Data { get { return _Data; } }

    /// <summary>
    /// SignedData is the one member a handler can set. The operation details above it are
    /// read-only.
    /// </summary>
    public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
}
public class PgpwriterKeyPassphraseNeededEventArgs : EventArgs
{
    internal string Charset;
    internal string _KeyID;
    internal string _UserID;
    internal bool _MainKey;
    internal string _Passphrase;
    internal bool _Skip;

    public string KeyID { get { return _KeyID; } }

    public string UserID { get { return _UserID; } }

    public bool MainKey { get { return _MainKey; } }

    /// <summary>
    /// Passphrase and Skip are the only members a handler can change. Skip is false by field
    /// default unless the assembly sets it.
    /// </summary>
    public string Passphrase { get { return _Passphrase; } set { _Passphrase = value; } }

    public bool Skip { get { return _Skip; } set { _Skip = value; } }
}
public class PgpwriterNotificationEventArgs : EventArgs
{
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;

    public string EventID { get { return _EventID; } }

    public string EventParam { get { return _EventParam; } }
}
public class PgpwriterProgressEventArgs : EventArgs
{
    internal string Charset;
    internal long _Current;
    internal long _Total;
    internal bool _Cancel;

    public long Current { get { return _Current; } }

    public long Total { get { return _Total; } }

    /// <summary>
    /// Cancel is false by field default and is the only writable member, next to the read-only
    /// Current and Total counters.
    /// </summary>
    public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
}
/// <summary>
/// Unlike the other argument classes here, this one carries no Charset field.
/// </summary>
public class PgpwriterAsyncCompletedEventArgs : EventArgs
{
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode { get { return _ErrorCode; } }

    public string Description { get { return _Description; } }
}
