/*
 * PKCS#11 notification, slot event and monitoring thread callbacks.
 */
namespace SBPKCS11Base
{
    using System;

    public delegate void TElPKCSNotifyEvent(object Sender, TElPKCS11SessionInfo SessionInfo, uint NotificationFlag, ref bool AbortOperation);
    public delegate void TElPKCSSlotEventEvent(object Sender, TElPKCS11SlotInfo Slot);
    public delegate void TElSlotEventMonitoringThreadEvent(object Sender, uint SlotID);
    /// <summary>
    /// Unmanaged notify callback shape: uint values, an opaque IntPtr and a uint result.
    /// </summary>
    public delegate uint TPKCS11NotifyCallback(uint hSession, uint aEvent, IntPtr pApplication);
}
