/*
 * Byte-array helpers for decoding PDF streams: fixed four-byte integer encoding, whitespace
 * trimming, and reversal of PNG row predictors. DecodePNG walks rows, each led by a filter-type
 * byte, and undoes the None, Sub, Up, Average and Paeth filters. It keeps the previously decoded
 * row in Up and uses Paeth for the fifth filter. A process-wide tick counter is also kept here.
 */
using SBUtils;
using SBDomainUtils;
using SBStrUtils;
using SBPDFUtils;
using System;




using SBASN1Tree;
using SBPDFCore;
using SBPDF;
using System.Runtime.CompilerServices;

namespace SBPDFUtils
{
	public class __Global
	{
		/// <summary>
		/// IsPNGPredictor treats any predictor value of 10 or more as PNG, so PREDICTOR_PNG_UP (12)
		/// qualifies and PREDICTOR_NONE (1) does not.
		/// </summary>
		public const int PREDICTOR_NONE = 1;
		public const int PREDICTOR_PNG_UP = 12;
		internal const string SFPDFUnsupportedPNGPredictor = "Unsupported PNG predictor: {0}";
		internal const string SPDFInvalidPNGData = "Invalid PNG data";

		/// <summary>
		/// Big-endian by default: 0x01020304 gives {1, 2, 3, 4}, and little-endian gives {4, 3, 2,
		/// 1}. The byte cast keeps only the low 8 bits, so -1 gives four 0xFF bytes.
		/// </summary>
		static public byte[] IntToByteArray(int Value, bool LittleEndian = false)
		{
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 4);
			if ( LittleEndian )
			{
				Result[3] = (byte)(Value >> 24);
				Result[2] = (byte)((Value >> 16) & 0xFF);
				Result[1] = (byte)((Value >> 8) & 0xFF);
				Result[0] = (byte)(Value & 0xFF);
			}
			else
			{
				Result[0] = (byte)(Value >> 24);
				Result[1] = (byte)((Value >> 16) & 0xFF);
				Result[2] = (byte)((Value >> 8) & 0xFF);
				Result[3] = (byte)(Value & 0xFF);
			}
			return Result;
		}

		static public byte[] UIntToByteArray(uint Value, bool LittleEndian = false)
		{
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 4);
			if ( LittleEndian )
			{
				Result[3] = (byte)(Value >> 24);
				Result[2] = (byte)((Value >> 16) & 0xFF);
				Result[1] = (byte)((Value >> 8) & 0xFF);
				Result[0] = (byte)(Value & 0xFF);
			}
			else
			{
				Result[0] = (byte)(Value >> 24);
				Result[1] = (byte)((Value >> 16) & 0xFF);
				Result[2] = (byte)((Value >> 8) & 0xFF);
				Result[3] = (byte)(Value & 0xFF);
			}
			return Result;
		}

		static public bool IsPNGPredictor(int Value)
		{
			bool Result = false;
			Result = Value >= 10;
			return Result;
		}

		/// <summary>
		/// Cols is the number of bytes per row; each input row takes Cols + 1 bytes including its
		/// filter byte. Count is cut down to whole rows: Count 10 with Cols 3 becomes 8, so two
		/// rows decode to 6 output bytes. Buffer must hold Count bytes from StartIndex, because
		/// indexes are not checked here. The left neighbour is always the previous byte.
		/// </summary>
		static public byte[] DecodePNG(byte[] Buffer, int StartIndex, int Count, int Cols)
		{
			byte[] Result = null;
			byte[] Up = null;
			int i = 0;
			int j = 0;
			int i_ = 0;
			int stop_ = 0;
			if ( Count % (Cols + 1) != 0 )
			Count = Count / (Cols + 1) * (Cols + 1);
			SBUtils.__Global.SetLength(ref Up, Cols);
			SBUtils.__Global.SetLength(ref Result, Count / (Cols + 1) * Cols);
			try
			{
				// Up starts as zeros, so the first row is decoded as if the row above were all
				// zero.
				SBUtils.__Global.FillChar(Up, Cols, (byte)(0), 0);
				i = 0;
				while ( Count > 0 )
				{
					// Filter 0 copies the row as it is and records it in Up for the next row.
					if ( Buffer[StartIndex] == 0 )
					{
						StartIndex++;
						stop_ = Cols - 1;
						i_ = 0;
						if ( i_ <= stop_ )
						{
							stop_++;
							do
							{
								Result[i + i_] = Buffer[StartIndex + i_];
								Up[i_] = Result[i + i_];
								i_++;
							} while ( i_ != stop_ );
						}
						StartIndex += Cols;
						i += Cols;
						Count -= (Cols + 1);
					}
					else
					{
						// Sub: the first byte has no left neighbour and is copied raw. Sums wrap
						// modulo 256, so 200 + 100 stores 44.
						if ( Buffer[StartIndex] == 1 )
						{
							StartIndex++;
							Result[i] = Buffer[StartIndex];
							Up[0] = Result[i];
							stop_ = Cols - 1;
							i_ = 1;
							if ( i_ <= stop_ )
							{
								stop_++;
								do
								{
									Result[i + i_] = (byte)(Buffer[StartIndex + i_] + Result[i + i_ - 1]);
									Up[i_] = Result[i + i_];
									i_++;
								} while ( i_ != stop_ );
							}
							StartIndex += Cols;
							i += Cols;
							Count -= (Cols + 1);
						}
						else
						{
							if ( Buffer[StartIndex] == 2 )
							{
								StartIndex++;
								stop_ = Cols - 1;
								i_ = 0;
								if ( i_ <= stop_ )
								{
									stop_++;
									do
									{
										Result[i + i_] = (byte)(Buffer[StartIndex + i_] + Up[i_]);
										Up[i_] = Result[i + i_];
										i_++;
									} while ( i_ != stop_ );
								}
								StartIndex += Cols;
								i += Cols;
								Count -= (Cols + 1);
							}
							else
							{
								// Average: for the first byte the left neighbour counts as 0, so
								// only Up[0] >> 1 is added. The sum is formed as int, so 255 + 255
								// = 510 halves to 255 without overflowing a byte first.
								if ( Buffer[StartIndex] == 3 )
								{
									StartIndex++;
									Result[i] = (byte)(Buffer[StartIndex] + (Up[0] >> 1));
									Up[0] = Result[i];
									stop_ = Cols - 1;
									i_ = 1;
									if ( i_ <= stop_ )
									{
										stop_++;
										do
										{
											Result[i + i_] = (byte)(Buffer[StartIndex + i_] + ((Result[i + i_ - 1] + Up[i_]) >> 1));
											Up[i_] = Result[i + i_];
											i_++;
										} while ( i_ != stop_ );
									}
									StartIndex += Cols;
									i += Cols;
									Count -= (Cols + 1);
								}
								else
								{
									// Paeth reads Up[i_ - 1], the upper-left byte, so Up must stay
									// the previous row until the whole row is decoded. The copy
									// into Up is therefore deferred to the second loop.
									if ( Buffer[StartIndex] == 4 )
									{
										StartIndex++;
										Result[i] = (byte)(((uint)(Buffer[StartIndex]) + (uint)(Paeth(0, Up[0], 0))));
										stop_ = Cols - 1;
										i_ = 1;
										if ( i_ <= stop_ )
										{
											stop_++;
											do
											{
												Result[i + i_] = (byte)(((uint)(Buffer[StartIndex + i_]) + (uint)(Paeth(Result[i + i_ - 1], Up[i_], Up[i_ - 1]))));
												i_++;
											} while ( i_ != stop_ );
										}
										stop_ = Cols - 1;
										i_ = 0;
										if ( i_ <= stop_ )
										{
											stop_++;
											do
											{
												Up[i_] = Result[i + i_];
												i_++;
											} while ( i_ != stop_ );
										}
										StartIndex += Cols;
										i += Cols;
										Count -= (Cols + 1);
									}
									else
									{
										#pragma warning disable 162
										// Any filter byte outside 0 to 4 aborts decoding, and the
										// offending value goes into the message.
										throw new EElPDFError(720926, SFPDFUnsupportedPNGPredictor, (int)(Buffer[StartIndex]));
										#pragma warning restore 162
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Up);
			}
			return Result;
		}

		/// <summary>
		/// Strips bytes 0, 9, 10, 13 and 32 from both ends, replacing the caller's array through
		/// ref. A null array or one made only of those bytes becomes empty; for example, {32, 65,
		/// 10} becomes {65}.
		/// </summary>
		static public void TrimArray(ref byte[] a)
		{
			int len = 0;
			len = (a == null ? 0 : a.Length) - 1;
			while ( len >= 0 && (a[len] == 0 || a[len] == 9 || a[len] == 10 || a[len] == 13 || a[len] == 32) )
			len = len - 1;
			if ( len >= 0 )
			{
				a = SBStrUtils.__Global.Copy(a, 0, len + 1);
				len = 0;
				while ( len < a.Length && (a[len] == 0 || a[len] == 9 || a[len] == 10 || a[len] == 13 || a[len] == 32) )
				len = len + 1;
				if ( len < a.Length )
				a = SBStrUtils.__Global.Copy(a, len, a.Length - len);
				else
				a = SBUtils.__Global.EmptyArray();
			}
			else
			a = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Process-wide counter raised by one on each TickCounter call with a plain increment.
		/// </summary>
		static internal long G_TickCounter = 0;
		static public void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>
		/// Predicts p = a + b - c and returns whichever of a, b and c is nearest to p, with ties
		/// going to a, then b. For example, a = 10, b = 20, c = 15 gives p = 15, distances 5, 5 and
		/// 0, so the result is c.
		/// </summary>
		static private byte Paeth(byte a, byte b, byte c)
		{
			byte Result = 0;
			int p = 0;
			int pa = 0;
			int pb = 0;
			int pc = 0;
			p = (int)(a) + (int)(b) - (int)(c);
			pa = System.Math.Abs(p - (int)(a));
			pb = System.Math.Abs(p - (int)(b));
			pc = System.Math.Abs(p - (int)(c));
			if ( pa <= pb && pa <= pc )
			Result = a;
			else
			{
				if ( pb <= pc )
				Result = b;
				else
				Result = c;
			}
			return Result;
		}
	}

	public class Unit : __Global {}
}
