/*
 * Declares the callback signatures that public-key code uses to report results and move data. Many
 * pass ErrorCode and Comment by ref, so a handler writes its outcome back into the caller's
 * variables instead of returning it. The send and receive callbacks carry raw bytes with explicit
 * offsets and sizes.
 */
using System;
using System.Net.Sockets;
using SBStringList;
using SBUtils;
using SBLists;
using SBSSHCommon;
using SBSSHKeyStorage;

namespace SBSSHPubKeyCommon
{
    #region Event handlers

    public delegate void TSBSSHPublicKeyListEvent(object Sender, SBLists.ArrayList Keys, SBLists.ArrayList Attributes, ref int ErrorCode, ref string Comment);

    public delegate void TSBSSHPublicKeyListAttributesEvent(object Sender, SBStringList.TElStringList Names, SBUtils.TElBits Compulsories, ref int ErrorCode, ref string Comment);

    public delegate void TSBSSHPublicKeyStatusEvent(object Sender, int Status, string Descr, string Tag);

    public delegate void TSBSSHPublicKeyInvalidReplyEvent(object Sender);

    /// <summary>
    /// Only Size bytes of Buffer, starting at Offset, belong to this send; the rest of the array is
    /// not part of it.
    /// </summary>
    public delegate void TSBSSHPublicKeySendEvent(object Sender, Byte[] Buffer, int Offset, int Size);

    /// <summary>
    /// The handler stores at most MaxSize bytes and sets Written to the count stored; Buffer is
    /// ref, so the handler may replace the array.
    /// </summary>
    public delegate void TSBSSHPublicKeyReceiveEvent(object Sender, ref byte[] Buffer, int MaxSize, ref int Written);

    public delegate void TSBSSHPublicKeyAddEvent(object Sender, SBSSHKeyStorage.TElSSHKey Key, TElSSHPublicKeyAttributes Attributes, bool Overwrite, ref Int32 ErrorCode, ref string Comment);

    public delegate void TSBSSHPublicKeyPublicKeyEvent(object Sender, SBSSHKeyStorage.TElSSHKey Key, TElSSHPublicKeyAttributes Attributes);

    public delegate void TSBSSHPublicKeyRemoveEvent(object Sender, SBSSHKeyStorage.TElSSHKey Key, ref Int32 ErrorCode, ref string Comment);

	public delegate void TSBSSHPublicKeyAttributeEvent(object Sender, string Attr, bool Compulsory);

	/// <summary>
	/// The handler sets Supported to report whether the named attribute is accepted.
	/// </summary>
	public delegate void TSBSSHPublicKeyAttrubuteSupportedEvent(object Sender, string Attr, ref bool Supported);

	public delegate void TSBSSHPublicKeyErrorEvent(object Sender, Int32 ErrorCode, string Comment);

    #endregion
}
