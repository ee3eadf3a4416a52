/*
 * Carries the data for the four events that Messagecompressor raises. Each class exposes read-only
 * getters over internal fields, and the component fills those fields in before raising the event.
 * Only the intercept arguments let a handler change Charset. The error and notification arguments
 * keep Charset as a plain internal field, and the completion arguments have none.
 */
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
public class MessagecompressorSupercoreInterceptEventArgs : EventArgs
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
	public MessagecompressorSupercoreInterceptEventArgs()
	{
	}
}

public class MessagecompressorErrorEventArgs : EventArgs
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
	public MessagecompressorErrorEventArgs()
	{
	}
}

public class MessagecompressorNotificationEventArgs : EventArgs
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
	public MessagecompressorNotificationEventArgs()
	{
	}
}

/// <summary>
/// When compression succeeds, CompressAsync leaves both fields unset, so a handler sees ErrorCode 0
/// and a null Description.
/// </summary>
public class MessagecompressorAsyncCompletedEventArgs : EventArgs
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
	public MessagecompressorAsyncCompletedEventArgs()
	{
	}
}
}
