/*
 * Dispose and its alias f7 run the overridable cj cleanup through au. The ajy flag is set in a
 * finally, so later calls do nothing even after a failed cleanup.
 */
using System;

public class sbx200s : System.IDisposable {
	protected bool ajy;
	
	protected virtual void au(bool A_0) {
		if (!(ajy)) {
			try {
				if (A_0) {
					cj();
				} else {
					f6();
				}
			} finally {
				ajy = true;
			}
		}
	}
	
	public void Dispose() {
		au(true);
		System.GC.SuppressFinalize(this);
	}
	
	public sbx200s() {
		ajy = false;
	}
	
	public virtual void cj() {
	}
	
	public virtual void f6() {
	}
	
	public void f7() {
		Dispose();
	}
}
