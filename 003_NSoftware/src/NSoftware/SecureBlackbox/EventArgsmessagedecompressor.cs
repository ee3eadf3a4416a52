/*
 * Mirrors the compressor event arguments for a decompressor, with the same four classes and the
 * same members. Getters read internal fields that are filled before an event is raised. Only the
 * intercept arguments let a handler set Charset, and the completion arguments carry no charset. If
 * both completion fields are left unset, a handler sees ErrorCode 0 and a null Description.
 */
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
public class MessagedecompressorSupercoreInterceptEventArgs : EventArgs
{
	internal string _charset;
	public int OpId
	{
		get { return _opId; }
	}
	internal int _opId;
	public string Id
	{
		get { return _id; }
	}
	internal string _id;
	public object Obj
	{
		get { return _obj; }
	}
	internal object _obj;
	public string Charset
	{
		get { return _charset; }
		set { _charset = value; }
	}
	public MessagedecompressorSupercoreInterceptEventArgs()
	{
	}
}

public class MessagedecompressorErrorEventArgs : EventArgs
{
	internal string Charset;
	public int ErrorCode
	{
		get { return _ErrorCode; }
	}
	internal int _ErrorCode;
	public string Description
	{
		get { return _Description; }
	}
	internal string _Description;
	public MessagedecompressorErrorEventArgs()
	{
	}
}

public class MessagedecompressorNotificationEventArgs : EventArgs
{
	internal string Charset;
	public string EventID
	{
		get { return _EventID; }
	}
	internal string _EventID;
	public string EventParam
	{
		get { return _EventParam; }
	}
	internal string _EventParam;
	public MessagedecompressorNotificationEventArgs()
	{
	}
}

public class MessagedecompressorAsyncCompletedEventArgs : EventArgs
{
	public int ErrorCode
	{
		get { return _ErrorCode; }
	}
	internal int _ErrorCode;
	public string Description
	{
		get { return _Description; }
	}
	internal string _Description;
	public MessagedecompressorAsyncCompletedEventArgs()
	{
	}
}
}
