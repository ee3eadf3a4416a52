/*
 * Declares a crypto provider object callback and key container access modes; kcamTransacted is an
 * alias of kcamTransactional, value 1.
 */
using System;
using SBCryptoProv;

namespace SBCryptoProv
{
	public delegate void TSBCryptoProviderObjectEvent(System.Object Sender, System.Object Obj);
    public enum TSBKeyContainerAccessMode 
    {
		kcamDefault,
		kcamTransactional,
		kcamInstant,
		kcamLocalMachine,
		ckcmOpenExisting,
		ckcmCreateOrOpen,
		kcamTransacted = kcamTransactional
	}
}
