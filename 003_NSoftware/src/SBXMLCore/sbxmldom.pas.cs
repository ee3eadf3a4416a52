/*
 * Provides three helpers over the DOM node tree: a filtered view of one node's children or
 * descendants, a table binding namespace prefixes to URIs, and an ordered node collection that can
 * own its nodes. The node list keeps only its root node and its filter settings, so each Length,
 * indexer and GetFirstNode/GetNextNode call walks the tree again from the root. Deep walks go
 * depth-first in document order and descend only into element nodes. The node set can be built
 * from a node list by following GetFirstNode/GetNextNode and deep-cloning each match, and it then
 * frees those clones itself.
 */
using System;
using SBXMLDefs;

namespace SBXMLCore
{
	public class TElXMLDOMNodeList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// DOM node type code for element nodes; non-element nodes are skipped unless fAllNodes is
		/// set.
		/// </summary>
		private const int ELEMENT_NODE = 1;
		
		protected TElXMLDOMNode fNode;
		protected string fNamespaceURI;
		/// <summary>
		/// Local name to match, or "*" for any.
		/// </summary>
		protected string fFilter;
		protected bool fFiltered;
		/// <summary>
		/// When false, only element nodes can match.
		/// </summary>
		protected bool fAllNodes;
		/// <summary>
		/// When true the walk covers all descendants of fNode, otherwise only its direct children.
		/// </summary>
		protected bool fDeep;
		/// <summary>
		/// When true, Destroy frees fNode as well as the list.
		/// </summary>
		protected bool fOwnNode;
		
		/// <summary>
		/// A node passes when the list is unfiltered, or when both its namespace URI and its local
		/// name match (either side may be "*"). For example, URI "*" with filter "a" accepts a node
		/// named "a" in any namespace.
		/// </summary>
		protected bool Filtering(TElXMLDOMNode n)
		{
			bool Result = fFiltered ? 
				(fNamespaceURI == "*" || n.NamespaceURI == fNamespaceURI) &&
					(fFilter == "*" || fFilter == n.LocalName) 
				: true;
			return Result;
		}
		
		protected int GetLength()
		{
			if (!fDeep)
			{
				int Result = 0;
				for (TElXMLDOMNode Child = fNode.FirstChild; Child != null; Child = Child.NextSibling)
					if (!(!fAllNodes && Child.NodeType != ELEMENT_NODE) && Filtering(Child))
						Result++;
				return Result;
			}
			else
              return GetDeepLength(fNode);
		}
		
		protected TElXMLDOMNode GetItem(int Index)
		{
			// The remaining index is kept in a struct passed by ref, so decrements made inside one
			// subtree carry over to its later siblings during the deep search.
			ItemLookup stru1 = new ItemLookup();
                            
			stru1.Owner = this;
			stru1.Index = Index;
			TElXMLDOMNode Result;
			if (!fDeep)
			{
				Result = null;
				TElXMLDOMNode Child;
				for (Child = fNode.FirstChild; Child != null; Child = Child.NextSibling)
					if (!(!fAllNodes && Child.NodeType != ELEMENT_NODE) && Filtering(Child))
						if (stru1.Index == 0)
						{
							Result = Child;
							return Result;
						}
						else
							stru1.Index--;
				// Reached when Index is at least the match count, or negative (it never reaches
				// 0), so out-of-range indexes give null rather than an error.
				return Result;
			}
			else
              return GetDeepItem(ref stru1, fNode);
		}
		
		
		/// <summary>
		/// Shorter constructors default to both wildcards, all node types and a children-only walk.
		/// </summary>
		public TElXMLDOMNodeList(TElXMLDOMNode aNode, bool aOwnNode = false) : this(aNode, "*", "*", true, false, aOwnNode)
		{
		}
		
		public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aFilter, bool aOwnNode = false) : this(aNode, "*", 
			 aFilter, true, false, aOwnNode)
		{
		}
		
		public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aFilter, bool aAllNodes, bool aDeep, bool aOwnNode = false) : this(aNode, "*", 
			 aFilter, aAllNodes, aDeep, aOwnNode)
		{
		}
		
		public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aNSURI, string aFilter, bool aOwnNode = false) : this(aNode, aNSURI, 
			 aFilter, true, false, aOwnNode)
		{
		}
		
		public TElXMLDOMNodeList(TElXMLDOMNode aNode, string aNSURI, string aFilter, bool aAllNodes, bool aDeep, bool aOwnNode = false)
		{
			fNode = aNode;
			fNamespaceURI = aNSURI;
			fFilter = aFilter;
			// Computed once here, so Filtering skips the name comparisons when both settings are
			// "*".
			fFiltered = fFilter != "*" || fNamespaceURI != "*";
			fAllNodes = aAllNodes;
			fDeep = aDeep;
			fOwnNode = aOwnNode;
		}
		
		public override void Destroy()
		{
			// An unowned root is only dropped, because the tree belongs to someone else.
			if (fOwnNode)
			{
				object node = fNode;
				SBUtils.__Global.FreeAndNil(ref node);
				fNode = (TElXMLDOMNode)node;
			}
			else
				fNode = null;
			SBUtils.__Global.ReleaseString(ref fFilter);
			SBUtils.__Global.ReleaseString(ref fNamespaceURI);
			base.Destroy();
		}
		
		public TElXMLDOMNode GetFirstNode()
		{
			TElXMLDOMNode Result;
			if (!fDeep)
			{
				Result = null;
				TElXMLDOMNode Child;
				for (Child = fNode.FirstChild; Child != null; Child = Child.NextSibling)
					if (!(!fAllNodes && Child.NodeType != ELEMENT_NODE) && Filtering(Child))
					{
						Result = Child;
						return Result;
					}
				return Result;
			}
			else
              Result = GetDeepFirstNode(fNode);
			return Result;
		}
		
		/// <summary>
		/// Continues from a node previously returned by this list. Passing a node outside the
		/// root's subtree makes the deep walk climb until the parent is null.
		/// </summary>
		public TElXMLDOMNode GetNextNode(TElXMLDOMNode LastNode)
		{
			TElXMLDOMNode Result = null;
			if (LastNode == null)
				return Result;
			if (!fDeep)
			{
				TElXMLDOMNode Cur = LastNode.NextSibling;
				while (Cur != null)
				{
					if (!(!fAllNodes && Cur.NodeType != ELEMENT_NODE) && Filtering(Cur))
					{
						Result = Cur;
						return Result;
					}
					Cur = Cur.NextSibling;
				}
				return Result;
			}
			else
			{
				TElXMLDOMNode Cur = null;
				// Finds the next node in pre-order: the first child of an element, or else the
				// nearest following sibling of the node or of one of its ancestors.
				if (LastNode.NodeType == ELEMENT_NODE && LastNode.FirstChild != null)
                Cur = LastNode.FirstChild;
				else
				{
					while (true)
					{
						if (LastNode.NextSibling != null)
						{
							Cur = LastNode.NextSibling;
							break;
						}
						LastNode = LastNode.ParentNode;
						// Stops on reaching the root, so the walk never moves on to the root's own
						// siblings.
						if (LastNode == null || fNode == LastNode)
							return Result;
					}
				}
				while (Cur != null)
				{
					if (!(!fAllNodes && Cur.NodeType != ELEMENT_NODE) && Filtering(Cur))
					{
						Result = Cur;
						return Result;
					}
					// Advances past a non-matching node with the same pre-order step as above,
					// entering only element children, so the order matches GetDeepLength and
					// GetDeepItem.
					if (Cur.NodeType == ELEMENT_NODE && Cur.FirstChild != null)
                    Cur = Cur.FirstChild;
					else
					{
						while (true)
						{
							if (Cur.NextSibling != null)
							{
								Cur = Cur.NextSibling;
								break;
							}
							Cur = Cur.ParentNode;
							if (Cur == null || fNode == Cur)
								return Result;
						}
					}
				}
			}
			return Result;
		}
		
		
		/// <summary>
		/// Each access rescans from the first child, so a loop over all indexes rescans the tree
		/// once per index. GetFirstNode/GetNextNode continue from the last node instead.
		/// </summary>
		public TElXMLDOMNode this[int index]
		{
			get
			{TElXMLDOMNodeList parent = this; TElXMLDOMNode __temp_result = (TElXMLDOMNode)(parent.GetItem(index));return __temp_result;}
		}
		
		public TElXMLDOMNode get_ItemDefault(int index)
		{
			TElXMLDOMNodeList parent = this;		TElXMLDOMNode __temp_result = (TElXMLDOMNode)(parent.GetItem(index));		return __temp_result;
		}
		public int Length { get { TElXMLDOMNodeList parent = this; int __temp_result = (int)(parent.GetLength()); return __temp_result; } }
		
		/// <summary>
		/// Counts matching children, then recurses into every element child whether or not that
		/// child itself matched.
		/// </summary>
		public int GetDeepLength(TElXMLDOMNode Node)
		{
			int Result = 0;
			TElXMLDOMNode Child;
			for (Child = Node.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (!(!fAllNodes && Child.NodeType != ELEMENT_NODE) && Filtering(Child))
					Result++;
				if (Child.NodeType == ELEMENT_NODE)
					Result += GetDeepLength(Child);
			}
			return Result;
		}
		
		/// <summary>
		/// Static, so it reads the filter settings through lookup.Owner. A non-null result from a
		/// subtree ends the search at once.
		/// </summary>
		private static TElXMLDOMNode GetDeepItem(ref ItemLookup lookup, TElXMLDOMNode Node)
		{
			TElXMLDOMNode Child;
			TElXMLDOMNode Result = null;
			for (Child = Node.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (!(!lookup.Owner.fAllNodes && Child.NodeType != ELEMENT_NODE) && lookup.Owner.Filtering(Child))
					if (lookup.Index == 0)
					{
						Result = Child;
						return Result;
					}
					else
					lookup.Index--;
				if (Child.NodeType == ELEMENT_NODE)
				{
					Result = GetDeepItem(ref lookup, Child);
					if (Result != null)
						return Result;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the first matching node in document order, checking each child before its
		/// descendants, or null when none matches.
		/// </summary>
		public TElXMLDOMNode GetDeepFirstNode(TElXMLDOMNode Node)
		{
			TElXMLDOMNode Child;
			TElXMLDOMNode Result = null;
			for (Child = Node.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (!(!fAllNodes && Child.NodeType != ELEMENT_NODE) && Filtering(Child))
				{
					Result = Child;
					return Result;
				}
				if (Child.NodeType == ELEMENT_NODE)
				{
					Result = GetDeepFirstNode(Child);
					if (Result != null)
						return Result;
				}
			}
			return Result;
		}
		private struct ItemLookup
		{
			public TElXMLDOMNodeList Owner;
			public int Index;
		}
	}
	
	
	/// <summary>
	/// Prefixes and URIs are kept in two parallel lists, so an entry's prefix and URI share one
	/// index.
	/// </summary>
	public class TElXMLNamespaceMap : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBStringList.TElStringList FPrefixes;
		protected internal SBStringList.TElStringList FURIs;
		/// <summary>
		/// Allows the empty (default) prefix to be bound to a non-empty URI.
		/// </summary>
		protected internal bool FAllowDefaultPrefixOverride;
		/// <summary>
		/// When set, the constructor and Clear do not add the default entries for the empty prefix
		/// and "xml".
		/// </summary>
		protected internal bool FNoDefaultPrefixes;
		
		protected internal int GetCount()
		{
			int Result = FPrefixes.Count;
			return Result;
		}
		
		public string GetPrefix(int Index)
		{
			string Result;
			if (Index >= 0 && Index < FPrefixes.Count)
			{
				Result = FPrefixes[Index];
			}
			else
			{
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		public string GetURI(int Index)
		{
			string Result;
			if (Index >= 0 && Index < FURIs.Count)
			{
				Result = FURIs[Index];
			}
			else
			{
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		public TElXMLNamespaceMap() : base()
		{
			FPrefixes = new SBStringList.TElStringList();
			FURIs = new SBStringList.TElStringList();
			FAllowDefaultPrefixOverride = false;
			FNoDefaultPrefixes = false;
			// The empty prefix maps to the empty URI, which passes the default-prefix check in
			// AddNamespace.
			AddNamespace("", "");
			AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
		}
		
		public TElXMLNamespaceMap(bool ANoDefaultPrefixes, bool AAllowDefaultPrefixOverride) : base()
		{
			FPrefixes = new SBStringList.TElStringList();
			FURIs = new SBStringList.TElStringList();
			FNoDefaultPrefixes = ANoDefaultPrefixes;
			FAllowDefaultPrefixOverride = AAllowDefaultPrefixOverride;
			if (!FNoDefaultPrefixes)
			{
				AddNamespace("", "");
				AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
			}
		}
		
		public override void Destroy()
		{
			object list = FPrefixes;
			SBUtils.__Global.FreeAndNil(ref list);
			FPrefixes = (SBStringList.TElStringList)list;
			list = FURIs;
			SBUtils.__Global.FreeAndNil(ref list);
			FURIs = (SBStringList.TElStringList)list;
			base.Destroy();
		}
		
		public void Clear()
		{
			FPrefixes.Clear();
			FURIs.Clear();
			if (!FNoDefaultPrefixes)
			{
				AddNamespace("", "");
				AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
			}
		}
		
		/// <summary>
		/// Entries with a null or empty prefix are skipped, so the other map's default-namespace
		/// binding is never copied.
		/// </summary>
		public void Add(TElXMLNamespaceMap NSMap, bool OverwriteIfExists)
		{
			for (int i = 0, stop = NSMap.Count - 1; i <= stop; i++)
				if (NSMap[i] != null && NSMap[i].Length > 0)
					AddNamespace(NSMap[i], NSMap.get_URI(i), OverwriteIfExists);
		}
		
		public void AddNamespace(string Prefix, string URI)
		{
			AddNamespace(Prefix, URI, true);
		}
		
		public void AddNamespace(string Prefix, string URI, bool OverwriteIfExists)
		{
			// Binding the empty prefix to the empty URI is always accepted; only a non-empty URI
			// is rejected.
			if (string.IsNullOrEmpty(Prefix) && !string.IsNullOrEmpty(URI) && !FAllowDefaultPrefixOverride)
			{
				throw new EElXMLError(725056, "Cannot override default prefix");
			}
			int i = FPrefixes.IndexOf(Prefix);
			// With OverwriteIfExists false, an existing prefix gets a second entry appended.
			// IndexOf finds the first entry, so FindNamespace keeps returning the older URI.
			if (i >= 0 && OverwriteIfExists)
			{
				FURIs[i] = URI;
			}
			else
			{
				FPrefixes.Add(Prefix);
				FURIs.Add(URI);
			}
		}
		
		public void RemoveNamespace(string Prefix)
		{
			// Only the first entry for the prefix is removed; an unknown prefix is ignored.
			int i = FPrefixes.IndexOf(Prefix);
			if (i >= 0)
			{
				FPrefixes.RemoveAt(i);
				FURIs.RemoveAt(i);
			}
		}
		
		/// <summary>
		/// An unknown prefix returns "", the same value as the default entry, so callers cannot
		/// tell the two apart.
		/// </summary>
		public string FindNamespace(string Prefix)
		{
			string Result;
			int i = FPrefixes.IndexOf(Prefix);
			if (i >= 0)
			{
				Result = FURIs[i];
			}
			else
			{
				Result = "";
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the prefix of the first entry holding the URI, or "" when none does, which again
		/// matches the default prefix.
		/// </summary>
		public string FindPrefix(string URI)
		{
			string Result;
			int i = FURIs.IndexOf(URI);
			if (i >= 0)
			{
				Result = FPrefixes[i];
			}
			else
			{
				Result = "";
			}
			return Result;
		}
		
		public int Count { get { TElXMLNamespaceMap parent = this; int __temp_result = (int)(parent.GetCount()); return __temp_result; } }
		
		/// <summary>
		/// The indexer returns prefixes; get_URI gives the URI at the same index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Prefix")]
		public string this[int Index]
		{
			get
			{TElXMLNamespaceMap parent = this; string __temp_result = (string)(parent.GetPrefix(Index));return __temp_result;}
		}
		
		public string get_URI(int Index)
		{
			TElXMLNamespaceMap parent = this;		string __temp_result = (string)(parent.GetURI(Index));		return __temp_result;
		}
	}
	
	
	public class TElXMLNodeSet : SBBaseClasses.TSBDisposableBase
	{
		protected SBLists.ArrayList FNodes;
		/// <summary>
		/// When true, Delete, Clear and Destroy free the nodes they remove.
		/// </summary>
		protected bool FOwnNodes;
		
		protected int GetCount()
		{
			int Result = FNodes.Count;
			return Result;
		}
		
		protected TElXMLDOMNode GetNode(int Index)
		{
			TElXMLDOMNode Result;
			if (Index >= 0 && Index < FNodes.Count)
			{
				Result = FNodes[Index] as TElXMLDOMNode;
			}
			else
			{
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		public TElXMLNodeSet(bool AOwnNodes) : base()
		{
			FNodes = new SBLists.ArrayList();
			FOwnNodes = AOwnNodes;
		}
		
		/// <summary>
		/// The clones are owned and freed by this set, and the source tree is left untouched.
		/// </summary>
		public TElXMLNodeSet(TElXMLDOMNodeList NodeList) : base()
		{
			TElXMLNodeSet parent = this;
			FNodes = new SBLists.ArrayList();
			FOwnNodes = true;
			for (TElXMLDOMNode Node = NodeList.GetFirstNode(); Node != null; Node = NodeList.GetNextNode(Node))
				parent.Add(Node.CloneNode(true));
		}
		
		public override void Destroy()
		{
			Clear();
			object nodes = FNodes;
			SBUtils.__Global.FreeAndNil(ref nodes);
			FNodes = (SBLists.ArrayList)nodes;
			base.Destroy();
		}
		
		public int Add(TElXMLDOMNode ANode)
		{
			int Result;
			if (ANode != null)
			{
				// Null nodes are not stored, and Add returns -1 for them; otherwise it returns the
				// new index.
				Result = FNodes.Add(ANode);
			}
			else
			{
				Result = -1;
			}
			return Result;
		}
		
		public void Insert(int Index, TElXMLDOMNode ANode)
		{
			FNodes.Insert(Index, ANode);
		}
		
		public void Delete(int Index)
		{
			if (Index >= 0 && Index < FNodes.Count)
			{
				// Frees the node before removing its slot, and only when the set owns its nodes.
				if (FOwnNodes)
				{
					(FNodes[Index] as TElXMLDOMNode).Free();
				}
				FNodes.RemoveAt(Index);
			}
			else
			{
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			}
		}
		
		public void Clear()
		{
			for (int i = 0, stop = FNodes.Count - 1; i <= stop; i++)
			{
				if (FOwnNodes)
				{
					(FNodes[i] as TElXMLDOMNode).Free();
				}
				// Each slot is nulled before the list is cleared, whether or not the node was
				// freed.
				FNodes[i] = null;
			}
			FNodes.Clear();
		}
		
		/// <summary>
		/// Compares by reference, so an equal-looking clone does not count as present.
		/// </summary>
		public bool HasNode(TElXMLDOMNode Node)
		{
			int i;
			bool Result = false;
			for (i = 0; i <= FNodes.Count - 1; i++)
				if (FNodes[i] == (object)Node)
				{
					Result = true;
					return Result;
				}
			return Result;
		}
		
		public int IndexOf(TElXMLDOMNode Node)
		{
			int i;
			int Result = -1;
			for (i = 0; i <= FNodes.Count - 1; i++)
				if (FNodes[i] == (object)Node)
				{
					Result = i;
					return Result;
				}
			return Result;
		}
		
		public int Count { get { TElXMLNodeSet parent = this; int __temp_result = (int)(parent.GetCount()); return __temp_result; } }
		
		[System.Runtime.CompilerServices.IndexerName("Node")]
		public TElXMLDOMNode this[int Index]
		{
			get
			{TElXMLNodeSet parent = this; TElXMLDOMNode __temp_result = (TElXMLDOMNode)(parent.GetNode(Index));return __temp_result;}
		}
		
		public TElXMLDOMNode get_NodeDefault(int Index)
		{
			TElXMLNodeSet parent = this;		TElXMLDOMNode __temp_result = (TElXMLDOMNode)(parent.GetNode(Index));		return __temp_result;
		}
		/// <summary>
		/// Changing this after nodes have been added decides whether later Delete, Clear or Destroy
		/// calls free them.
		/// </summary>
		public bool OwnNodes
		{
			get
			{
				return FOwnNodes;
			}
			
			set
			{
				FOwnNodes = value;
			}
		}
	}
}
