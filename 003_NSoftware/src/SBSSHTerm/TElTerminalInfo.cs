/*
 * Keeps the terminal settings for an SSH session: a table of opcode values, the terminal type, and
 * screen size in columns, rows, width and height. The size setters and SetTerminalType call the
 * registered change handlers, while BeginUpdate holds back the size notifications until EndUpdate
 * sends one combined notice. Opcode values are stored silently and never trigger a notification.
 * The constructor sets up an 80x24 vt100 terminal with default opcode values.
 */
using System;
using System.ComponentModel;
using SBUtils;

namespace SBSSHTerm
{
	/// <summary>
	/// SSH terminal info definition
	/// 
	/// You can use this class to provide additional SSH terminal information.
	/// </summary>
	public class TElTerminalInfo : SBBaseClasses.TSBControlBase
	{

		/// <summary>
		/// Slot i-1 holds the value for opcode index i, so valid indices run 1..159, matching
		/// OPCODE_FIRST..OPCODE_LAST.
		/// </summary>
		private short[] FOpcodes = new short[159];
		private int FCols;
		private int FWidth;
		private int FRows;
		private int FHeight;
		private bool FParentIsClient;
		private bool FUpdating;
		/// <summary>
		/// Multicast delegate built by the private event below; NotifyChange invokes every handler
		/// in it, and it stays null until AddChangeNotification is called.
		/// </summary>
		private TSBTerminalChangeNotificationEvent FChangeNotificationHandlers;
		
		private event TSBTerminalChangeNotificationEvent FChangeNotifications
		{
			add
			{
				FChangeNotificationHandlers = (TSBTerminalChangeNotificationEvent)Delegate.Combine(FChangeNotificationHandlers, value);
			}

			remove
			{
				FChangeNotificationHandlers = (TSBTerminalChangeNotificationEvent)Delegate.Remove(FChangeNotificationHandlers, value);
			}
		}
		/// <summary>
		/// Stored as bytes and converted back to a string on each read.
		/// </summary>
		private byte[] FTerminalType;

		#region Protected methods

		protected void NotifyChange()
		{
			if (FChangeNotificationHandlers != null)
				FChangeNotificationHandlers(this);
		}

		protected void ClearNotifications()
		{
			FChangeNotificationHandlers = null;
		}

		protected void RaiseInvalidOpcodeException()
		{
			throw new EElTerminalException("Invalid OPCODE index");
		}

		/// <summary>
		/// Each size setter stores the value first and notifies only outside a
		/// BeginUpdate/EndUpdate block.
		/// </summary>
		protected void SetCols(int Cols)
		{
			FCols = Cols;
			if (!FUpdating)
				NotifyChange();
		}

		protected void SetWidth(int Width)
		{
			FWidth = Width;
			if (!FUpdating)
				NotifyChange();
		}

		protected void SetRows(int Rows)
		{
			FRows = Rows;
			if (!FUpdating)
				NotifyChange();
		}

		protected void SetHeight(int Height)
		{
			FHeight = Height;
			if (!FUpdating)
				NotifyChange();
		}
		#endregion Protected methods

		/// <summary>
		/// An index outside 1..159 does not throw here; it returns -32768 (OPCODE_NOT_SPECIFIED),
		/// the same value an unset slot holds, so callers cannot tell the two cases apart.
		/// </summary>
		public short GetOpcodes(short Index)
		{
			short result = 0;
			if (Index < 1 || Index > 159)
			{
				result = -32768;
				return result;
			}
			result = FOpcodes[Index - 1];
			return result;
		}

		/// <summary>
		/// Unlike GetOpcodes, an out-of-range index raises EElTerminalException before the array is
		/// touched.
		/// </summary>
		public void SetOpcodes(short Index, short Value)
		{
			if (Index < 1 || Index > 159)
				RaiseInvalidOpcodeException();
			FOpcodes[Index - 1] = Value;
		}

		public string GetTerminalType()
		{
			string result = "";
			result = SBUtils.__Global.StringOfBytes(FTerminalType);
			return result;
		}

		/// <summary>
		/// Notifies even during BeginUpdate, since it does not check FUpdating.
		/// </summary>
		public void SetTerminalType(string AValue)
		{
			FTerminalType = SBUtils.__Global.BytesOfString(AValue);
			NotifyChange();
		}

		#region Constructor, destructor
		public TElTerminalInfo(System.ComponentModel.Component AOwner) : base()
		{
			FCols = 80;
			FRows = 24;
			FWidth = 0;
			FHeight = 0;
			SetDefaultOpcodes();
			FParentIsClient = false;
			FTerminalType = SBUtils.__Global.BytesOfString("vt100");
		}
		#pragma warning disable 1591
		
		public TElTerminalInfo()
			: this(null)
		{
		}
		
		/// <summary>
		/// Drops every handler before base cleanup so no listener is called on a destroyed object.
		/// </summary>
		public override void Destroy()
		{
			ClearNotifications();
			base.Destroy();
		}
		#pragma warning restore 1591
		#endregion Constructor, destructor

		/// <summary>
		/// First marks all 159 slots as -32768, then writes the default values; opcodes without a
		/// line below, such as 19..29, stay unset. After this, GetOpcodes(1) returns 3 and
		/// GetOpcodes(20) returns -32768. No change notification is sent.
		/// </summary>
		public void SetDefaultOpcodes()
		{
			int ACounter;
			int tmp0 = 159;
			ACounter = 1;
			if (ACounter <= tmp0)
			{
				// Raising the bound to 160 lets the do-while stop right after it writes index 159.
				tmp0++;
				do
				{
					FOpcodes[ACounter - 1] = -32768;
					ACounter = ACounter + 1;
				} while (ACounter != tmp0);
			}

			FOpcodes[1 - 1] = 3;
			FOpcodes[2 - 1] = 28;
			FOpcodes[3 - 1] = 8;
			FOpcodes[4 - 1] = 21;
			FOpcodes[5 - 1] = 4;
			FOpcodes[6 - 1] = 0;
			FOpcodes[7 - 1] = 0;
			FOpcodes[8 - 1] = 17;
			FOpcodes[9 - 1] = 19;
			FOpcodes[10 - 1] = 26;
			FOpcodes[11 - 1] = -32768;
			FOpcodes[12 - 1] = 18;
			FOpcodes[13 - 1] = 23;
			FOpcodes[14 - 1] = 22;
			FOpcodes[15 - 1] = -32768;
			FOpcodes[16 - 1] = -32768;
			FOpcodes[17 - 1] = -32768;
			FOpcodes[18 - 1] = 15;
			FOpcodes[30 - 1] = 0;
			FOpcodes[31 - 1] = 0;
			FOpcodes[32 - 1] = 0;
			FOpcodes[33 - 1] = 0;
			FOpcodes[34 - 1] = 0;
			FOpcodes[35 - 1] = 0;
			FOpcodes[36 - 1] = 1;
			FOpcodes[37 - 1] = 0;
			FOpcodes[38 - 1] = 1;
			FOpcodes[39 - 1] = 0;
			FOpcodes[40 - 1] = 0;
			FOpcodes[41 - 1] = 0;
			FOpcodes[50 - 1] = 1;
			FOpcodes[51 - 1] = 1;
			FOpcodes[52 - 1] = -32768;
			FOpcodes[53 - 1] = 1;
			FOpcodes[54 - 1] = 0;
			FOpcodes[55 - 1] = 0;
			FOpcodes[56 - 1] = 0;
			FOpcodes[57 - 1] = 0;
			FOpcodes[58 - 1] = 0;
			FOpcodes[59 - 1] = 1;
			FOpcodes[60 - 1] = 0;
			FOpcodes[61 - 1] = 0;
			FOpcodes[62 - 1] = -32768;
			FOpcodes[70 - 1] = 1;
			FOpcodes[71 - 1] = 0;
			FOpcodes[72 - 1] = 1;
			FOpcodes[73 - 1] = 0;
			FOpcodes[74 - 1] = 0;
			FOpcodes[75 - 1] = 0;
			FOpcodes[90 - 1] = 1;
			FOpcodes[91 - 1] = 1;
			FOpcodes[92 - 1] = 0;
			FOpcodes[93 - 1] = 0;
		}

		/// <summary>
		/// Terminal opcode; use the OPCODE_* constants of <see cref="SBSSHTerm.__Global"/> as indices.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Opcodes")]
		public short this[short Index]
		{
			get
			{
				return GetOpcodes(Index);
			}
			set
			{
				SetOpcodes(Index, value);
			}
		}

		public void AddChangeNotification(TSBTerminalChangeNotificationEvent Value)
		{
			FChangeNotifications += Value;
		}

		public void RemoveChangeNotification(TSBTerminalChangeNotificationEvent Value)
		{
			FChangeNotifications -= Value;
		}

		/// <summary>
		/// The flag is a plain bool, so nested BeginUpdate calls are not counted: the first
		/// EndUpdate ends suppression.
		/// </summary>
		public void BeginUpdate()
		{
			FUpdating = true;
		}

		/// <summary>
		/// Always notifies once, even if no size changed while updating.
		/// </summary>
		public void EndUpdate()
		{
			FUpdating = false;
			NotifyChange();
		}

		/// <summary>
		/// Writes -32768 into all 159 entries through the indexer, with no notification.
		/// </summary>
		public void ClearOpcodes()
		{
			int ACounter;
			int tmp0 = 159;
			ACounter = 1;
			if (ACounter <= tmp0)
			{
				tmp0++;
				do
				{
					this[(short)(ACounter)] = -32768;
					ACounter = ACounter + 1;
				} while (ACounter != tmp0);
			}
		}

		public string TerminalType
		{
			get
			{
				return GetTerminalType();
			}
			set
			{
				SetTerminalType(value);
			}
		}

		public int Cols
		{
			get
			{
				return FCols;
			}
			set
			{
				SetCols(value);
			}
		}

		public int Width
		{
			get
			{
				return FWidth;
			}
			set
			{
				SetWidth(value);
			}
		}

		public int Rows
		{
			get
			{
				return FRows;
			}
			set
			{
				SetRows(value);
			}
		}

		public int Height
		{
			get
			{
				return FHeight;
			}
			set
			{
				SetHeight(value);
			}
		}
	}
}
