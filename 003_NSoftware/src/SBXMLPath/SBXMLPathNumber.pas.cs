/*
 * Holds typed XPath values: numbers, booleans and strings, each with a NaN flag that stays set
 * until a value is assigned. TElNumber keeps a number as two decimal digit strings, the integer
 * part and the fraction part, plus a sign flag. GetInteger and GetReal rebuild numeric values from
 * those strings, and SetReal splits a double back into them.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBArrayUtils;
using SBSystem;
using SBB64;
using SBBaseClasses;
using SBTypes;
using SBLists;
using SBXMLDefs;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLDefs.__Global;

namespace SBXMLPath
{
	public class TElNumber	: TSBDisposableBase
	{
		internal String m_sInt;
		internal String m_sFraction;
		internal bool m_bIsNaN;
		internal bool m_bIsNegatif;

		public TElNumber()
			: base()
		{
			m_sInt = EmptyXMLString;
			m_sFraction = EmptyXMLString;
			// A new number is NaN until a parser or SetReal assigns it.
			m_bIsNaN = true;
			m_bIsNegatif = false;
		}

		public override void Destroy()
		{
			ReleaseString(ref m_sInt);
			ReleaseString(ref m_sFraction);
			base.Destroy();
		}

		public bool IsNaN()
		{
			bool Result = m_bIsNaN;
			return Result;
		}

		public bool IsInteger()
		{
			// Only an empty fraction or exactly "0" counts as integer; "00" or "50" does not.
			bool Result = __Global.ElLength(m_sFraction) == 0 ? true : m_sFraction == "0";
			return Result;
		}

		public int GetInteger()
		{
			int Result = default(int);

			// The fraction is ignored here, so 3.75 gives 3; an empty integer part gives 0.
			if (__Global.ElLength(m_sInt) > 0)
			{
				Result = StrToInt(m_sInt);
				if (m_bIsNegatif)
					Result = -Result;
			}
			else
			{
				Result = 0;
			}
			return Result;
		}

		public double GetReal()
		{
			int i;
			double Result = 0;

			// The fraction digits are parsed as a whole number and divided by 10 once per digit:
			// "25" gives 25, then 2.5, then 0.25.
			if (__Global.ElLength(m_sFraction) > 0)
			{
				Result = double.Parse(m_sFraction, System.Globalization.CultureInfo.InvariantCulture);
				i = __Global.ElLength(m_sFraction) - 1;
				for (int _i = 0; _i <= i; _i++)
					Result = Result / 10;
			}

			// With m_sInt "3" and m_sFraction "25" the result is 3.25, negated afterwards if
			// m_bIsNegatif is set.
			if (__Global.ElLength(m_sInt) > 0)
				Result = Result + double.Parse(m_sInt, System.Globalization.CultureInfo.InvariantCulture);

			if (m_bIsNegatif)
				Result = -Result;
			return Result;
		}


		public void SetReal(double Value)
		{
			long lPos;

			// The sign is stored separately, so the digit strings always hold the absolute value.
			m_bIsNaN = double.IsNaN(Value);
			m_bIsNegatif = Value < 0;
			if (m_bIsNegatif == true)
				Value = Value * -1;
			// Convert.ToString uses the current culture, so the separator may be '.' or ','; both
			// are tried.
			m_sInt = Convert.ToString(Value);
			lPos = __Global.XElPos(".", m_sInt);

			if (lPos < 0)
				lPos = __Global.XElPos(",", m_sInt);

			if (lPos >= 0)
			{
				// For "3.25" lPos is 1, giving fraction "25" and integer "3".
				m_sFraction = __Global.XElCopy(m_sInt, (int)(lPos + 1), (int)(__Global.ElLength(m_sInt) - lPos - 1));
				m_sInt = __Global.XElCopy(m_sInt, 0, (int)(lPos - 0));
			}
			else
				m_sFraction = "";
		}
	}


	public class TElBoolean : TSBDisposableBase
	{
		internal bool m_bValue;
		internal bool m_bIsNaN;

		public TElBoolean()
			: base()
		{
			m_bIsNaN = true;
			m_bValue = false;
		}

		public bool IsNaN()
		{
			bool Result = m_bIsNaN;
			return Result;
		}

		public bool GetValue()
		{
			bool Result = m_bValue;
			return Result;
		}


	}


	public class TElString : TSBDisposableBase
	{
		internal String m_sValue;
		internal bool m_bIsNaN;


		public TElString()
			: base()
		{
			m_bIsNaN = true;
			m_sValue = EmptyXMLString;
		}

		public override void Destroy()
		{
			ReleaseString(ref m_sValue);
			base.Destroy();
		}

		public bool IsNaN()
		{
			bool Result = m_bIsNaN;
			return Result;
		}

		public String GetValue()
		{
			String Result = m_sValue;
			return Result;
		}


	}
}
