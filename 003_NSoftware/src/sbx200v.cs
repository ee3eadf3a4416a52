/*
 * Archived-file list whose hooks apply archive rules. Adding a path equal to one already present
 * is reported through sbx200jo.b. So is deleting an entry whose ebx is set, and deleting a
 * directory entry calls e() on the entries under its path. After each Add the item gets this list
 * as ebi and akp as q. Setting akq skips the delete checks and that cascade.
 */
using System.Collections;

[sbx200jf("ArchivedFileList", "ArchivedFile")]
public class sbx200v : sbx200jp, System.Collections.IList {
	protected internal bool akp;
	protected internal bool akq;
	
	/// <summary>
	/// Calls e() on every entry whose Path starts with the directory path plus a backslash,
	/// normalized by ZipPathNormalizeSlashes. When that entry's ebx is false, the index steps back
	/// one, so the loop re-reads the same position.
	/// </summary>
	protected internal void a(sbx200hq A_0) {
		sbx200v list = this;
		if (A_0.Directory) {
			for (int index = 0; index < list.m(); index++) {
				if (SBStrUtils.__Global.StringStartsWith(list.a(index).Path, SBStrUtils.__Global.ZipPathNormalizeSlashes(A_0.Path + "\\"))) {
					int next = index;
					if (!(list.a(index).ebx)) {
						--next;
					}
					list.a(index).e();
					index = next;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs before Clear. Any entry with ebx set is reported unless akq is true.
	/// </summary>
	protected internal override void d() {
		int last;
		sbx200v list = this;
		if (akq) {
			return;
		}
		last = list.m() - 1;
		for (int i = 0; i <= last; i++) {
			if (list.a(i).ebx) {
				sbx200jo.b(40894470, "Cannot delete file in archive");
			}
		}
	}
	
	protected internal override void e(object A_0) {
		int last;
		sbx200v list = this;
		last = list.m() - 1;
		for (int i = 0; i <= last; i++) {
			if (SBStrUtils.__Global.StringEquals((A_0 as sbx200hq).Path, list.a(i).Path, true)) {
				sbx200jo.b(40894471, "The archive already contains file with this name");
			}
		}
	}
	
	protected internal override void f(int A_0, object A_1) {
		if (A_1 is sbx200hq) {
			(A_1 as sbx200hq).ebi = this;
			(A_1 as sbx200hq).q = akp;
		}
	}
	
	protected internal override void g(object A_0) {
		sbx200v list = this;
		if (akq) {
			return;
		}
		if (A_0 is sbx200hq && (A_0 as sbx200hq).ebx) {
			sbx200jo.b(40894470, "Cannot delete file in archive");
		}
		if (A_0 is sbx200hq) {
			list.a(A_0 as sbx200hq);
		}
	}
	
	protected internal override void h(int A_0) {
		sbx200v list = this;
		if (akq) {
			return;
		}
		if (list.a(A_0).ebx) {
			sbx200jo.b(40894470, "Cannot delete file in archive");
		}
		list.a(list.a(A_0));
	}
	
	public override sbx200jp a() {
		sbx200jp list = new sbx200v();
		return list;
	}
	
	public override sbx200hl b() {
		sbx200hl item = new sbx200hq();
		return item;
	}
	
	public sbx200hq a(int A_0) {
		sbx200v list = this;
		sbx200hq item = (sbx200hq)list.j(A_0);
		return item;
	}
	
	public sbx200v() {
		akq = false;
		akp = false;
	}
	
	public override void cj() {
		base.cj();
	}
	
	public override void c(sbx200jp A_0) {
		if (!(A_0 is sbx200v)) {
			sbx200jo.c();
		}
		base.c(A_0);
	}
	
	[System.Runtime.CompilerServices.IndexerName("Files")]
	public sbx200hq this[int A_0] {
		get {
			sbx200v list = this;
			return list.a(A_0);
		}
	}
}
