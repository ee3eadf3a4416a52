/*
 * Parses a DER-encoded buffer taken from a shared stack using an ASN.1 path-driven stream
 * processor, and pushes values pulled from the recognised elements back onto that same stack as it
 * walks them. Process registers one callback per expected tag path, hands the stack to the
 * processor through UserData, and runs a single pass over the buffer. Each callback reads element
 * bytes out of FSource by offset, then pushes a value, bumps a counter field, or does both. After
 * parsing, the sixteen counter fields and a checksum over the buffer and the captured name are
 * pushed, and a fixed result code reports the outcome. The nested MetaClass lets the framework
 * create instances by type.
 */
using System;
using SBASN1Tree;


namespace SBUtils
{
	/// <summary>
	/// A processing unit whose public entry point is Process; all the On* methods are callbacks
	/// that run inside that call and depend on fields Process sets up first.
	/// </summary>
	internal class SB_SWS_C_B036E51A : TElSwSBaseProcessingUnit
	{
		/// <summary>
		/// Buffer being parsed. Process sets it before parsing so callbacks can copy element
		/// content by offset, and releases it in its finally block, so it is only meaningful during
		/// a Process call.
		/// </summary>
		protected internal byte[] FSource;
		/// <summary>
		/// Incremented once per element matched at the entry path; reset to zero at the start of
		/// each Process call, like every other counter field.
		/// </summary>
		protected internal int FCount1;
		/// <summary>
		/// Incremented both by the context [0] element and by each integer inside it, so one [0]
		/// holding one integer yields 2.
		/// </summary>
		protected internal int FCount2;
		/// <summary>
		/// Same double counting as FCount2, for the context [1] element and the integers inside it.
		/// </summary>
		protected internal int FCount3;
		/// <summary>
		/// FCount4 to FCount8, FCount10, FCount12 and FCount14 act as markers rather than counts:
		/// they stay zero unless the matching NULL callback assigns them a constant XORed with
		/// G_SwSID.
		/// </summary>
		protected internal int FCount4;
		protected internal int FCount5;
		protected internal int FCount6;
		protected internal int FCount7;
		protected internal int FCount8;
		/// <summary>
		/// FCount9, FCount11, FCount13 and FCount15 each count a list's item sequence plus every
		/// integer inside it, in the same way as FCount2.
		/// </summary>
		protected internal int FCount9;
		protected internal int FCount10;
		protected internal int FCount11;
		protected internal int FCount12;
		protected internal int FCount13;
		protected internal int FCount14;
		protected internal int FCount15;
		/// <summary>
		/// Counts trailer octet strings matched under the trailer sequence.
		/// </summary>
		protected internal int FCount16;
		/// <summary>
		/// Text decoded from the UTF-8 name element. Only OnInfoName assigns it, and Process does
		/// not reset it; after parsing it is fed into the checksum.
		/// </summary>
		protected internal string FLN;
		/// <summary>
		/// Fires for the outermost SEQUENCE and pushes that element's Offset within the buffer.
		/// </summary>
		protected internal void OnRootSequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				// UserData is the Stack that Process assigned before ProcessBuffer. Every callback
				// pushes through this cast, so values land on the stack in the order elements are
				// met.
				SBLists.ArrayList __with2 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with2, TagInfo.Offset);
				// Every callback in this class sets tpaContinue, so none of them stops the walk
				// early.
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// A one-byte INTEGER content is pushed as that byte's value, so content 0x02 pushes 2. Any
		/// other length, including empty, pushes the element's string form from SaveToString
		/// instead, so this stack slot may hold a string rather than an integer.
		/// </summary>
		protected internal void OnVersion(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with3 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					// ContentOffset can index FSource directly because Process parses FSource
					// starting at offset 0.
					__Global.SwSPushInteger(__with3, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushString(__with3, TagInfo.SaveToString());
				}
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes a clone of the first OCTET STRING's content, using the offset and length from the
		/// tag info.
		/// </summary>
		protected internal void OnFirstOctets(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with4 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with4, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Same as OnFirstOctets, for the OCTET STRING at the second registered position.
		/// </summary>
		protected internal void OnSecondOctets(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with5 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with5, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the tag identifier XORed with a fixed constant and with G_SwSID rather than the
		/// raw tag, so the pushed number changes with G_SwSID. The other sequence callbacks do the
		/// same, each with its own constant.
		/// </summary>
		protected internal void OnInfoSequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with6 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with6, TagInfo.TagID ^ 33334 ^ (int)__Global.G_SwSID);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes a clone of the content of the OCTET STRING inside the info sequence.
		/// </summary>
		protected internal void OnInfoOctets(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with7 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with7, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the raw name bytes and also decodes the same range as UTF-8 into FLN. The range
		/// is cloned a second time for the decoding step.
		/// </summary>
		protected internal void OnInfoName(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with8 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with8, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				FLN = SBStrUtils.__Global.UTF8ToStr(__Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Same scheme as OnInfoSequence, with its own XOR constant.
		/// </summary>
		protected internal void OnBodySequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with9 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with9, TagInfo.TagID ^ 634 ^ (int)__Global.G_SwSID);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Registered only so this path is recognised; it pushes nothing and counts nothing.
		/// </summary>
		protected internal void OnEntriesSequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
                Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Like OnEntriesSequence, this only lets the walk continue through this level.
		/// </summary>
		protected internal void OnEntryList(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
                Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Counts each entry SEQUENCE into FCount1, which Process pushes first among the counters.
		/// </summary>
		protected internal void OnEntry(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				FCount1++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// A one-byte content pushes that byte, so 0x03 pushes 3. Any other length pushes 127
		/// instead, so a consumer cannot tell a longer integer from a literal 127.
		/// </summary>
		protected internal void OnEntryFirstInteger(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with10 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					// The byte is pushed unsigned, so a one-byte DER integer 0xFF pushes 255, not
					// -1.
					__Global.SwSPushInteger(__with10, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with10, 127);
				}
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the NULL element's ContentSize, which is 0 for a standard DER NULL; a nonzero
		/// value means the element carried content.
		/// </summary>
		protected internal void OnEntryFirstNull(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with11 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with11, TagInfo.ContentSize);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Same one-byte rule as OnEntryFirstInteger, but the fallback for other lengths is 1.
		/// </summary>
		protected internal void OnEntrySecondInteger(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with12 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					__Global.SwSPushInteger(__with12, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with12, 1);
				}
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Same as OnEntryFirstNull, for the NULL at the second position of an entry.
		/// </summary>
		protected internal void OnEntrySecondNull(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with13 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with13, TagInfo.ContentSize);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// FCount2 is incremented here and again in OnEntryContext0Integer.
		/// </summary>
		protected internal void OnEntryContext0(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				FCount2++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// A one-byte content pushes its value. Otherwise it pushes HeaderSize, the length of the
		/// tag and length prefix; for example, a 3-byte integer with a short-form length has a
		/// HeaderSize of 2.
		/// </summary>
		protected internal void OnEntryContext0Integer(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with14 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					__Global.SwSPushInteger(__with14, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with14, TagInfo.HeaderSize);
				}
				FCount2++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Counts the context [1] wrapper into FCount3; its integers add more through
		/// OnEntryContext1Integer.
		/// </summary>
		protected internal void OnEntryContext1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				FCount3++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Mirrors OnEntryContext0Integer for context [1], with the same HeaderSize fallback.
		/// </summary>
		protected internal void OnEntryContext1Integer(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with15 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					__Global.SwSPushInteger(__with15, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with15, TagInfo.HeaderSize);
				}
				FCount3++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the pairs sequence's TagID XORed with its own constant and G_SwSID.
		/// </summary>
		protected internal void OnPairsSequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with16 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with16, TagInfo.TagID ^ 35601 ^ (int)__Global.G_SwSID);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Only lets the walk descend into the first pair; nothing is pushed.
		/// </summary>
		protected internal void OnFirstPair(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
                Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes a clone of the first pair's first OCTET STRING content.
		/// </summary>
		protected internal void OnFirstPairOctets1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with17 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with17, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// A NULL in place of the octet string still yields one byte-array push (an empty array),
		/// which keeps the stack layout aligned. It also sets the FCount4 marker.
		/// </summary>
		protected internal void OnFirstPairNull1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with18 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with18, __Global.EmptyArray());
				FCount4 = 12079 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes a clone of the first pair's second OCTET STRING content.
		/// </summary>
		protected internal void OnFirstPairOctets2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with19 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with19, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Empty-array placeholder for the first pair's second position; sets the FCount5 marker.
		/// </summary>
		protected internal void OnFirstPairNull2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with20 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with20, __Global.EmptyArray());
				FCount5 = 35228 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Only lets the walk descend into the second pair.
		/// </summary>
		protected internal void OnSecondPair(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
                Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes a clone of the second pair's first OCTET STRING content.
		/// </summary>
		protected internal void OnSecondPairOctets1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with21 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with21, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Empty-array placeholder for the second pair's first position; sets the FCount6 marker.
		/// </summary>
		protected internal void OnSecondPairNull1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with22 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with22, __Global.EmptyArray());
				FCount6 = 12318 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes a clone of the second pair's second OCTET STRING content.
		/// </summary>
		protected internal void OnSecondPairOctets2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with23 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with23, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Empty-array placeholder for the second pair's second position; sets the FCount7 marker.
		/// </summary>
		protected internal void OnSecondPairNull2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with24 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with24, __Global.EmptyArray());
				FCount7 = 55578 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the first list sequence's TagID XORed with its own constant and G_SwSID.
		/// </summary>
		protected internal void OnFirstListSequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with25 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with25, TagInfo.TagID ^ 34828 ^ (int)__Global.G_SwSID);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Unlike the sequence callbacks, this pushes the NULL's raw TagID without XOR, then sets
		/// the FCount8 marker.
		/// </summary>
		protected internal void OnFirstListNull1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with26 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with26, TagInfo.TagID);
				FCount8 = 61448 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Counts the item sequence once; each integer inside it adds one more through
		/// OnFirstListItem1.
		/// </summary>
		protected internal void OnFirstListItems1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				FCount9++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// A one-byte content pushes its value; any other length pushes 0, so content 0x00 and a
		/// multi-byte integer both push 0.
		/// </summary>
		protected internal void OnFirstListItem1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with27 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					__Global.SwSPushInteger(__with27, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with27, 0);
				}
				FCount9++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the raw TagID of the second NULL in the first list and sets the FCount10 marker.
		/// </summary>
		protected internal void OnFirstListNull2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with28 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with28, TagInfo.TagID);
				FCount10 = 44663 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Counts the second item sequence of the first list into FCount11.
		/// </summary>
		protected internal void OnFirstListItems2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				FCount11++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Same one-byte-or-0 rule as OnFirstListItem1, counted into FCount11.
		/// </summary>
		protected internal void OnFirstListItem2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with29 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					__Global.SwSPushInteger(__with29, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with29, 0);
				}
				FCount11++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the second list sequence's TagID XORed with its own constant and G_SwSID.
		/// </summary>
		protected internal void OnSecondListSequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with30 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with30, TagInfo.TagID ^ 37153 ^ (int)__Global.G_SwSID);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the raw TagID and sets the FCount12 marker.
		/// </summary>
		protected internal void OnSecondListNull1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with31 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with31, TagInfo.TagID);
				FCount12 = 32256 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Counts the first item sequence of the second list into FCount13.
		/// </summary>
		protected internal void OnSecondListItems1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				FCount13++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Same one-byte-or-0 rule, counted into FCount13.
		/// </summary>
		protected internal void OnSecondListItem1(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with32 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					__Global.SwSPushInteger(__with32, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with32, 0);
				}
				FCount13++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the raw TagID and sets the FCount14 marker.
		/// </summary>
		protected internal void OnSecondListNull2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with33 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with33, TagInfo.TagID);
				FCount14 = 13328 ^ (int)__Global.G_SwSID;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Counts the second item sequence of the second list into FCount15.
		/// </summary>
		protected internal void OnSecondListItems2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				FCount15++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Same one-byte-or-0 rule, counted into FCount15.
		/// </summary>
		protected internal void OnSecondListItem2(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with34 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.ContentSize == 1)
				{
					__Global.SwSPushInteger(__with34, FSource[(int)TagInfo.ContentOffset]);
				}
				else
				{
					__Global.SwSPushInteger(__with34, 0);
				}
				FCount15++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes the trailer sequence's TagID XORed with its own constant and G_SwSID.
		/// </summary>
		protected internal void OnTrailerSequence(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with35 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushInteger(__with35, TagInfo.TagID ^ 39863 ^ (int)__Global.G_SwSID);
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Pushes a clone of each trailer OCTET STRING's content and counts it into FCount16.
		/// </summary>
		protected internal void OnTrailerOctets(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with36 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				__Global.SwSPushByteArray(__with36, __Global.CloneArray(FSource, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
				FCount16++;
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Receives elements that match no registered path. A Constrained tag pushes only its
		/// Offset; otherwise it pushes TagID and then Size, so each unknown element adds one or two
		/// stack entries.
		/// </summary>
		protected internal void OnUnknownTag(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
		{
			{
				SBLists.ArrayList __with37 = (Sender as TElASN1SmartStreamProcessor).UserData as SBLists.ArrayList;
				if (TagInfo.Constrained)
				{
					__Global.SwSPushInteger(__with37, TagInfo.Offset);
				}
				else
				{
					__Global.SwSPushInteger(__with37, TagInfo.TagID);
					__Global.SwSPushInteger(__with37, TagInfo.Size);
				}
				Action = TSBASN1TagPathAction.tpaContinue;
			}
		}



		/// <summary>
		/// Takes the input buffer from Stack. Returns 7 when ProcessBuffer reports a positive
		/// result, 43 otherwise, and 20 if an exception escapes. In push order, the stack then
		/// holds a tick count, the callbacks' values, FCount1 to FCount16, and the checksum array.
		/// </summary>
		public override int Process(SBLists.ArrayList Stack)
		{
            TElASN1SmartStreamProcessor __DummyStreamProcessor = null;
            int ResultCode = 0;
            try
            {
                // All counters are reset on every call; the marker fields rely on this so they
                // read zero when their NULL element is absent.
                FCount1 = 0;
                FCount2 = 0;
                FCount3 = 0;
                FCount4 = 0;
                FCount5 = 0;
                FCount6 = 0;
                FCount7 = 0;
                FCount8 = 0;
                FCount9 = 0;
                FCount10 = 0;
                FCount11 = 0;
                FCount12 = 0;
                FCount13 = 0;
                FCount14 = 0;
                FCount15 = 0;
                FCount16 = 0;
                // A new processor is built on every call and freed in the finally block, so path
                // registrations are never shared between calls.
                __DummyStreamProcessor = new TElASN1SmartStreamProcessor();
                try
                {
                    // Each path is a colon-separated chain of segments from the root. The first
                    // field of a segment is the DER tag byte (48 SEQUENCE, 2 INTEGER, 4 OCTET
                    // STRING, 5 NULL, 12 UTF8String, 160 and 161 context-specific [0] and [1]).
                    // The second field is true only for the constructed forms.
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0", OnRootSequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "2,false,0,0", OnVersion);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "4,false,1,1", OnFirstOctets);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "4,false,2,2", OnSecondOctets);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,3,3", OnInfoSequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,3,3:" + "4,false,0,0", OnInfoOctets);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,3,3:" + "12,false,1,1", OnInfoName);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4", OnBodySequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0", OnEntriesSequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0", OnEntryList);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15", OnEntry);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "2,false,0,0", OnEntryFirstInteger);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "5,false,0,0", OnEntryFirstNull);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "2,false,1,1", OnEntrySecondInteger);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "5,false,1,1", OnEntrySecondNull);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "160,true,2,2", OnEntryContext0);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "160,true,2,2:" + "2,false,0,255", OnEntryContext0Integer);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "161,true,2,3", OnEntryContext1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,0,0:" + "48,true,0,0:" + "48,true,0,15:" + "161,true,2,3:" + "2,false,0,255", OnEntryContext1Integer);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1", OnPairsSequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,0,0", OnFirstPair);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,0,0:" + "4,false,0,0", OnFirstPairOctets1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,0,0:" + "5,false,0,0", OnFirstPairNull1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,0,0:" + "4,false,1,1", OnFirstPairOctets2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,0,0:" + "5,false,1,1", OnFirstPairNull2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,1,1", OnSecondPair);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,1,1:" + "4,false,0,0", OnSecondPairOctets1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,1,1:" + "5,false,0,0", OnSecondPairNull1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,1,1:" + "4,false,1,1", OnSecondPairOctets2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,1,1:" + "48,true,1,1:" + "5,false,1,1", OnSecondPairNull2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,2,2", OnFirstListSequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,2,2:" + "5,false,0,0", OnFirstListNull1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,2,2:" + "48,true,0,0", OnFirstListItems1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,2,2:" + "48,true,0,0:" + "2,false,0,65535", OnFirstListItem1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,2,2:" + "5,false,1,1", OnFirstListNull2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,2,2:" + "48,true,1,1", OnFirstListItems2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,2,2:" + "48,true,1,1:" + "2,false,0,65535", OnFirstListItem2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,3,3", OnSecondListSequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,3,3:" + "5,false,0,0", OnSecondListNull1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,3,3:" + "48,true,0,0", OnSecondListItems1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,3,3:" + "48,true,0,0:" + "2,false,0,65535", OnSecondListItem1);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,3,3:" + "5,false,1,1", OnSecondListNull2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,3,3:" + "48,true,1,1", OnSecondListItems2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,3,3:" + "48,true,1,1:" + "2,false,0,65535", OnSecondListItem2);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,4,4", OnTrailerSequence);
                    __DummyStreamProcessor.AddKnownPath("48,true,0,0:" + "48,true,4,4:" + "48,true,4,4:" + "4,false,0,0", OnTrailerOctets);
                    __DummyStreamProcessor.OnUnknownPath += OnUnknownTag;
                    __DummyStreamProcessor.TolerateUnknownPaths = true;
                    // The buffer must be popped before ProcessBuffer runs, because every callback
                    // reads element content out of FSource.
                    FSource = __Global.SwSPopByteArray(Stack);
                    // Callbacks find the stack through UserData, so this must be assigned before
                    // ProcessBuffer.
                    __DummyStreamProcessor.UserData = Stack;
                    // Pushed before parsing, so the tick count sits beneath every value the
                    // callbacks add.
                    __Global.SwSPushInteger(Stack, __Global.GetTickCount());
                    // Parses the whole buffer from offset 0, which lets callbacks treat
                    // ContentOffset as an index into FSource; a null FSource is passed with length
                    // 0.
                    ResultCode = __DummyStreamProcessor.ProcessBuffer(FSource, 0, FSource != null ? FSource.Length : 0, true);
                    // Counters are pushed in the fixed order FCount1 through FCount16, after all
                    // values the callbacks pushed, so a reader must account for that order.
                    __Global.SwSPushInteger(Stack, FCount1);
                    __Global.SwSPushInteger(Stack, FCount2);
                    __Global.SwSPushInteger(Stack, FCount3);
                    __Global.SwSPushInteger(Stack, FCount4);
                    __Global.SwSPushInteger(Stack, FCount5);
                    __Global.SwSPushInteger(Stack, FCount6);
                    __Global.SwSPushInteger(Stack, FCount7);
                    __Global.SwSPushInteger(Stack, FCount8);
                    __Global.SwSPushInteger(Stack, FCount9);
                    __Global.SwSPushInteger(Stack, FCount10);
                    __Global.SwSPushInteger(Stack, FCount11);
                    __Global.SwSPushInteger(Stack, FCount12);
                    __Global.SwSPushInteger(Stack, FCount13);
                    __Global.SwSPushInteger(Stack, FCount14);
                    __Global.SwSPushInteger(Stack, FCount15);
                    __Global.SwSPushInteger(Stack, FCount16);
                    // The checksum covers the full buffer and whatever FLN holds. It is pushed
                    // last and is computed before FSource is released in the finally block.
                    __Global.SwSPushByteArray(Stack, __Global.SwSCalculateInnerChecksum(FSource, FLN));
                    // Only 7 or 43 is returned after a completed parse; the raw ProcessBuffer
                    // value is not passed on.
                    if (ResultCode > 0)
                    {
                        ResultCode = 7;
                    }
                    else
                    {
                        ResultCode = 43;
                    }
                }
                finally
                {
                    // FreeAndNil takes an object by ref, so the typed variable passes through
                    // TempObject and is assigned back.
                    object TempObject = __DummyStreamProcessor;
                    __Global.FreeAndNil(ref TempObject);
                    __DummyStreamProcessor = (TElASN1SmartStreamProcessor)TempObject;
                    // Runs whether or not parsing threw, so FSource is released on every path out
                    // of the inner try.
                    __Global.ReleaseArray(ref FSource);
                }
            }
            catch (System.Exception)
            {
                // Any exception, including one raised in the finally block, yields 20; values
                // already pushed stay on the stack.
                ResultCode = 20;
            }
            return ResultCode;
		}

		/// <summary>
		/// Returns the shared MetaClass singleton rather than building a new one.
		/// </summary>
		public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
		{
			return SB_SWS_C_B036E51A.MetaClass.Instance;
		}
		
		/// <summary>
		/// Class-reference object that lets the framework ask for the concrete type or a fresh
		/// instance without naming this class.
		/// </summary>
		public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
		{
			/// <summary>
			/// Single shared instance; the protected constructor keeps other code from making more.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() : base()
			{
			}
			
			public override System.Type ActualType()
			{
				return typeof(SB_SWS_C_B036E51A);
			}
			
			/// <summary>
			/// Each call returns a fresh unit whose counters are zero and whose FSource is unset
			/// until Process runs.
			/// </summary>
			public override Object @new()
			{
				return new SB_SWS_C_B036E51A();
			}
		}
	}
}
