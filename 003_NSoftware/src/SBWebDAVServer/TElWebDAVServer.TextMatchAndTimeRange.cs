/*
 * Decides whether parsed vCard/iCalendar-style directory data matches CalDAV/CardDAV query
 * conditions, and walks that data to check date limits and count attendees. The text-match
 * overloads compare one property or attribute value against a filter under a collation. The
 * time-range overloads test either a list of date values or a whole calendar component (event,
 * task, journal, free/busy or alarm) against a range's Start and End_. CheckDateTimeLimits and
 * GetAttendeeCount recurse through a node's properties and then its child sections. The evaluators
 * share only InternalObjectID and CalDAVOptions, and log to the global dumper when its level is
 * not ddlNone.
 */
using System;

namespace SBWebDAVServer
{
  public partial class TElWebDAVServer
  {
    /// <summary>
    /// Returns whether Prop.Value satisfies the filter. A collation object built from
    /// TextMatch.Collation performs the comparison, TextMatch.MatchType picks the test, and
    /// NegateCondition inverts the outcome. Any exception, including one from a null Prop or
    /// TextMatch, produces false.
    /// </summary>
    protected internal bool EvaluateTextMatchSingle(SBVCard.TElDirInfoProperty Prop, SBWebDAVCommon.TElWebDAVTextMatchFilter TextMatch)
    {
            // The null checks in this block only guard the logging; the evaluation below does not
            // repeat them.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (Prop != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "Prop Name: " + Prop.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "Prop Value: " + Prop.Value);
                }
                if (TextMatch != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch Collation: " + SBStrUtils.__Global.IntToStr((int)TextMatch.Collation));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch MatchType: " + SBStrUtils.__Global.IntToStr((int)TextMatch.MatchType));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch Value: " + TextMatch.Value);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch NegateCondition: " + SBUtils.__Global.SBBoolToStr(TextMatch.NegateCondition));
                }
            }
                // Declared before the try so the finally below can reach it; it stays null if
                // CreateInstance throws, and the catch then handles that exception.
                TElWebDAVCollation Collation = null;
                bool Result = false;
            try
            {
                // A new collation is created on every call and disposed of at the end of it, so
                // nothing is shared between calls.
                Collation = TElWebDAVCollation.CreateInstance(TextMatch.Collation);
                try
                {
                    // A MatchType other than these four leaves Result false, and NegateCondition
                    // can still turn that into true.
                    switch (TextMatch.MatchType)
                    {
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEquals:
                            Result = Collation.Equals(Prop.Value, TextMatch.Value);
                            break;
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmContains:
                            // Contains means the filter text is found anywhere: IndexOf("abcd",
                            // "bc") gives 1, which is >= 0, so the result is true; a miss gives a
                            // negative index.
                            Result = Collation.IndexOf(Prop.Value, TextMatch.Value) >= 0;
                            break;
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmStartsWith:
                            Result = Collation.StartsWith(Prop.Value, TextMatch.Value);
                            break;
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEndsWith:
                            Result = Collation.EndsWith(Prop.Value, TextMatch.Value);
                            break;
                    }
                    // Negation is applied only after the comparison succeeded without an
                    // exception. For example, equals on "a" against "b" gives false, and negation
                    // turns it into true.
                    if (TextMatch.NegateCondition)
                        Result = !Result;
                }
                finally
                {
                  // FreeAndNil takes an object by ref, so the collation is passed through an
                  // object-typed local. The finally runs whether the switch completed or threw.
                  object CollationObj = Collation;
                  SBUtils.__Global.FreeAndNil(ref CollationObj);
                }
            }
            catch (Exception E)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", E);
                // A failure returns false directly. Negation is skipped, and the Result log line
                // below is never written.
                Result = false;
                return Result;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            return Result;
    }

    /// <summary>
    /// Same evaluation as the property overload, applied to an attribute's value: a per-call
    /// collation, the four match types, negation last, and false on any exception.
    /// </summary>
    protected internal bool EvaluateTextMatchSingle(SBVCard.TElDirInfoAttribute Attr, SBWebDAVCommon.TElWebDAVTextMatchFilter TextMatch)
    {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (Attr != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "Attr Name: " + Attr.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "Attr Value: " + Attr.Value);
                }
                if (TextMatch != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch Collation: " + SBStrUtils.__Global.IntToStr((int)TextMatch.Collation));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch MatchType: " + SBStrUtils.__Global.IntToStr((int)TextMatch.MatchType));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch Value: " + TextMatch.Value);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "TextMatch NegateCondition: " + SBUtils.__Global.SBBoolToStr(TextMatch.NegateCondition));
                }
            }
                TElWebDAVCollation Collation = null;
                bool Result = false;
            try
            {
                Collation = TElWebDAVCollation.CreateInstance(TextMatch.Collation);
                try
                {
                    switch (TextMatch.MatchType)
                    {
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEquals:
                            Result = Collation.Equals(Attr.Value, TextMatch.Value);
                            break;
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmContains:
                            Result = Collation.IndexOf(Attr.Value, TextMatch.Value) >= 0;
                            break;
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmStartsWith:
                            Result = Collation.StartsWith(Attr.Value, TextMatch.Value);
                            break;
                        case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEndsWith:
                            Result = Collation.EndsWith(Attr.Value, TextMatch.Value);
                            break;
                    }
                    if (TextMatch.NegateCondition)
                        Result = !Result;
                }
                finally
                {
                  object CollationObj = Collation;
                  SBUtils.__Global.FreeAndNil(ref CollationObj);
                }
            }
            catch (Exception E)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", E);
                Result = false;
                return Result;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatchSingle", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            return Result;
    }

    /// <summary>
    /// True when any sub-property value of PropList, read as a CalDAV date-time, lies in the
    /// half-open range [Start, End_). A null TimeRange is tolerated by the logging but throws at
    /// the comparison, and nothing here catches that.
    /// </summary>
    protected internal bool EvaluateTimeRange(SBVCard.TElDirInfoPropertiesList PropList, TElWebDAVTimeRangeBase TimeRange)
    {
        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            if (TimeRange != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", "TimeRange Start: " + SBUtils.__Global.DateTimeToString(TimeRange.Start));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", "TimeRange End: " + SBUtils.__Global.DateTimeToString(TimeRange.End_));
            }
            string PropValue;
        DateTime PropTime;
            int I;
        bool Result = false;
                // Stops at the first value inside the range. An empty list leaves Result false,
                // and the value returned is always the outcome for the last value checked.
                for (I = 0; I <= PropList.SubPropertyCount - 1; I++)
                {
                    PropValue = PropList[I].Value;
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", "SubProperties Value: " + PropValue);
                    // Every sub-property is converted, whatever its text; nothing here skips
                    // values that convert to the empty date-time.
                    PropTime = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(PropValue);
                    // Start is inclusive and End_ is exclusive. With a range of 10:00 to 11:00, a
                    // value of 10:00 matches, while a value of 11:00 fails because
                    // DateTimeCompare(End_, 11:00) is 0, not above 0.
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, PropTime) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, PropTime) > 0;
                    if (Result)
                        break;
                }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            return Result;
    }

    /// <summary>
    /// Decides whether a calendar component overlaps the range. Section.Name selects rules for
    /// VEVENT, VTODO, VJOURNAL, VFREEBUSY and VALARM, and any other name gives false. Properties
    /// are used only when present exactly once (IsSingle). Parse failures give false; exceptions go
    /// through DefaultExceptionHandler, which either rethrows or leads to false.
    /// </summary>
    protected internal bool EvaluateTimeRange(SBVCard.TElDirInfo Section, TElWebDAVTimeRangeBase TimeRange)
    {
            SBVCard.TElDirInfoPropertiesList P;
            SBVCard.TElDirInfoProperty SubProp;
            SBVCard.TElDirInfo MasterSection;
            SBVCard.TElDirInfoAttribute DTRelated;
            string DTPropRelatedType;

            // All branches share this set of locals, and each branch fills only the ones it needs.
            // The zero defaults matter only where a branch reads a value it did not set.
            DateTime EventStart = default(DateTime), EventEnd = default(DateTime), TaskStart = default(DateTime), TaskEnd = default(DateTime), Completed = default(DateTime), Created = default(DateTime), TriggerDT = default(DateTime), FBDTStart = default(DateTime), FBDTEnd = default(DateTime);
            bool HasEnd = false, IsDuration = false, HasStart = false, HasDue = false, HasCompleted = false, HasCreated = false, IsRelatedStart = false, HasDuration = false,
            IsNonZeroDuration = false, IsAlarmDuration = false, IsDurationNeg = false, IsDurationNeg2 = false, HasStart2 = false, HasTrigger = false;
            int AlarmDur_Weeks = 0, AlarmDur_Days = 0, AlarmDur_Hours = 0, AlarmDur_Min = 0, AlarmDur_Sec = 0, Dur_Weeks = 0, Dur_Days = 0, Dur_Hours = 0, Dur_Min = 0, Dur_Sec = 0,
            Trg_Weeks = 0, Trg_Days = 0, Trg_Hours = 0, Trg_Min = 0, Trg_Sec = 0, HasRepeats = 0;

        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            if (Section != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", "Section Name: " + Section.Name);

        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            if (TimeRange != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", "TimeRange Start: " + SBUtils.__Global.DateTimeToString(TimeRange.Start));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", "TimeRange End: " + SBUtils.__Global.DateTimeToString(TimeRange.End_));
            }

        bool Result = false;
        // Without a DURATION this stays false, so the VEVENT tests below can treat !IsDuration as
        // also implying a zero duration.
        IsNonZeroDuration = false;
            if (SBStrUtils.__Global.StringEquals(Section.Name, "VEVENT"))
            {
                // A DTEND that is missing or appears more than once counts as no end.
                P = Section["DTEND"];
                HasEnd = P != null && P.IsSingle;
                if (HasEnd)
                    EventEnd = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(P.SingleProperty.Value);

                P = Section["DURATION"];
                IsDuration = P != null && P.IsSingle;
                if (IsDuration)
                    try
                    {
                        // A DURATION that ParseCalDAVDuration rejects makes the whole event fail
                        // the range test. The sign is returned separately in IsDurationNeg, so the
                        // components hold magnitudes.
                        if (!ParseCalDAVDuration(P.SingleProperty.Value, ref IsDurationNeg, ref Dur_Weeks, ref Dur_Days, ref Dur_Hours, ref Dur_Min, ref Dur_Sec))
                            return Result;
                        // The duration counts as zero only when every component is zero or below;
                        // any positive component makes it non-zero.
                        IsNonZeroDuration = !(Dur_Weeks <= 0 && Dur_Days <= 0 && Dur_Hours <= 0 && Dur_Min <= 0 && Dur_Sec <= 0);
                    }
                    catch (Exception E)
                    {
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTimeRange", E);
                        // An exception while parsing is logged and treated as a zero duration, so
                        // the event can still match as an instant at DTSTART instead of failing
                        // outright.
                        IsNonZeroDuration = false;
                    }
                // Reset before the ref call, because EvaluateCalDAVTimeToDateTime reports through
                // this flag, and the branches below read it to choose between an instant and a
                // one-day span.
                HasStart2 = false;
        try
        {
        P = Section["DTSTART"];
        HasStart = P != null && P.IsSingle;
        if (HasStart)
            {
                EventStart = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);
            }
        }
        catch (Exception E)
        {
            // DefaultExceptionHandler decides the outcome: when it returns true the exception
            // propagates to the caller, otherwise the event simply does not match.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw;
            return Result;
        }

        // An event without exactly one DTSTART never matches, whatever DTEND or DURATION say.
        if (!HasStart)
                    return Result;
                // The event span is chosen by case. With DTEND: [DTSTART, DTEND) must overlap the
                // range. With a non-zero DURATION: DTSTART plus the duration is the end. With a
                // zero DURATION, or when neither is present and HasStart2 is true: the instant
                // DTSTART must lie in [Start, End_). When neither is present and HasStart2 is
                // false: the span is one day from DTSTART. If both DTEND and DURATION are present,
                // no case applies and Result stays false.
                if (HasEnd && !IsDuration && !IsNonZeroDuration)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, EventEnd) < 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, EventStart) > 0;
                else if (!HasEnd && IsDuration && IsNonZeroDuration)
                {
                    // The duration is applied with its sign. For a range of 09:00 to 10:00 and an
                    // event starting at 09:30 with a one-hour duration, DT1 is 10:30: Start
                    // (09:00) is before 10:30 and End_ (10:00) is after 09:30, so the event
                    // matches.
                    DateTime DT1 = CalDAVDurationToDateTime(EventStart, IsDurationNeg, Dur_Weeks, Dur_Days, Dur_Hours, Dur_Min, Dur_Sec);
                    int cmp = SBUtils.__Global.DateTimeCompare(TimeRange.Start, DT1);
                    Result = cmp < 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, EventStart) > 0;
                }
                else if (!HasEnd && IsDuration && !IsNonZeroDuration)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, EventStart) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, EventStart) > 0;
                else if (!HasEnd && !IsDuration && !IsNonZeroDuration && HasStart2)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, EventStart) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, EventStart) > 0;
                else if (!HasEnd && !IsDuration && !IsNonZeroDuration && !HasStart2)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, SBUtils.__Global.DateTimeAddDays(EventStart, 1)) < 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, EventStart) > 0;
            }
            else if (SBStrUtils.__Global.StringEquals(Section.Name, "VTODO"))
            {
                // For tasks, DTSTART is read with the plain converter, so HasStart2 is not updated
                // here. Only DUE below passes through EvaluateCalDAVTimeToDateTime.
                P = Section["DTSTART"];
                HasStart = P != null && P.IsSingle;
                if (HasStart)
                    TaskStart = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(P.SingleProperty.Value);

                P = Section["DURATION"];
                IsDuration = P != null && P.IsSingle;
                // A malformed task DURATION fails the task at once. Unlike VEVENT, no try block
                // here turns the failure into a zero duration.
                if (IsDuration && !ParseCalDAVDuration(P.SingleProperty.Value, ref IsDurationNeg, ref Dur_Weeks, ref Dur_Days, ref Dur_Hours, ref Dur_Min, ref Dur_Sec))
                    return Result;

                P = Section["DUE"];
                HasDue = P != null && P.IsSingle;
                if (HasDue)
                    try
                    {
                        // Exceptions from the DUE conversion are filtered the same way as in
                        // VEVENT: either rethrown or turned into false.
                        TaskEnd = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            throw;
                        return Result;
                    }

                P = Section["COMPLETED"];
                HasCompleted = P != null && P.IsSingle;
                if (HasCompleted)
                    Completed = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(P.SingleProperty.Value);
                // COMPLETED and CREATED are used only when the task has none of DTSTART, DURATION
                // and DUE. With both, the range must include one of them at its start side and one
                // at its end side. With only COMPLETED, Start <= COMPLETED <= End_. With only
                // CREATED, End_ must be after CREATED. With neither, every such task matches.
                P = Section["CREATED"];
                HasCreated = P != null && P.IsSingle;
                if (HasCreated)
                    Created = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(P.SingleProperty.Value);

                // For DTSTART plus DURATION, the end is DTSTART shifted by the signed duration.
                // For DTSTART plus DUE, a test on either date can satisfy each side. A lone
                // DTSTART is an instant in [Start, End_). A lone DUE needs Start < DUE <= End_;
                // for example, a range of 09:00 to 10:00 with DUE at 10:00 matches. Combinations
                // not listed, such as DURATION without DTSTART, leave Result false.
                if (HasStart && IsDuration && !HasDue)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, CalDAVDurationToDateTime(TaskStart, IsDurationNeg, Dur_Weeks, Dur_Days, Dur_Hours, Dur_Min, Dur_Sec)) <= 0 &&
                    (SBUtils.__Global.DateTimeCompare(TimeRange.End_, TaskStart) > 0 || SBUtils.__Global.DateTimeCompare(TimeRange.End_, CalDAVDurationToDateTime(TaskStart, IsDurationNeg, Dur_Weeks, Dur_Days, Dur_Hours, Dur_Min, Dur_Sec)) >= 0);
                else if (HasStart && !IsDuration && HasDue)
                    Result = (SBUtils.__Global.DateTimeCompare(TimeRange.Start, TaskEnd) < 0 || SBUtils.__Global.DateTimeCompare(TimeRange.Start, TaskStart) <= 0) &&
                    (SBUtils.__Global.DateTimeCompare(TimeRange.End_, TaskStart) > 0 || SBUtils.__Global.DateTimeCompare(TimeRange.End_, TaskEnd) >= 0);
                else if (HasStart && !IsDuration && !HasDue)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, TaskStart) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TaskStart) > 0;
                else if (!HasStart && !IsDuration && HasDue)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, TaskEnd) < 0 && !(SBUtils.__Global.DateTimeCompare(TimeRange.End_, TaskEnd) < 0);
                else if (!HasStart && !IsDuration && !HasDue)
                    if (HasCompleted && HasCreated)
                        Result = (SBUtils.__Global.DateTimeCompare(TimeRange.Start, Created) <= 0 || SBUtils.__Global.DateTimeCompare(TimeRange.Start, Completed) <= 0) && (SBUtils.__Global.DateTimeCompare(TimeRange.End_, Created) >= 0 || SBUtils.__Global.DateTimeCompare(TimeRange.End_, Completed) >= 0);
                    else if (HasCompleted && !HasCreated)
                        Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, Completed) <= 0 && !(SBUtils.__Global.DateTimeCompare(TimeRange.End_, Completed) < 0);
                    else if (!HasCompleted && HasCreated)
                        Result = (!(SBUtils.__Global.DateTimeCompare(TimeRange.End_, Created) <= 0));
                    else if (!HasCompleted && !HasCreated)
                        Result = true;
            }
            else if (SBStrUtils.__Global.StringEquals(Section.Name, "VJOURNAL"))
            {
                // Reset before the ref call so the HasStart2 left over from an earlier branch
                // cannot leak into the journal's instant or day choice.
                HasStart2 = false;
                try
                {
                    P = Section["DTSTART"];
                    HasStart = P != null && P.IsSingle;
                    if (HasStart)
                        TaskStart = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw;
                    return Result;
                }

                // When HasStart2 is true, the journal is an instant that must lie in [Start,
                // End_). When it is false, the journal covers one day from DTSTART; for example, a
                // start at midnight on one day matches a range beginning at noon that same day.
                if (HasStart && HasStart2)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, TaskStart) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TaskStart) > 0;
                else if (HasStart && !HasStart2)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, SBUtils.__Global.DateTimeAddDays(TaskStart, 1)) < 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TaskStart) > 0;
                else if (!HasStart)
                    Result = false;
            }
            else if (SBStrUtils.__Global.StringEquals(Section.Name, "VFREEBUSY"))
            {
                // Both DTSTART and DTEND are converted inside one try. HasStart2 is overwritten by
                // the second call and is not read afterwards in this branch.
                HasStart2 = false;
                try
                {
                    P = Section["DTSTART"];
                    HasStart = P != null && P.IsSingle;
                    if (HasStart)
                        FBDTStart = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);

                    P = Section["DTEND"];
                    HasEnd = P != null && P.IsSingle;
                    if (HasEnd)
                        FBDTEnd = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw;
                    return Result;
        }

                // Any FREEBUSY list counts, even one holding several values. It is consulted only
                // when DTSTART and DTEND are not both single.
                P = Section["FREEBUSY"];
                HasTrigger = P != null;
                // Here the range may begin exactly at DTEND and still match, because the test is
                // Start <= FBDTEnd. The per-period test below requires Start < FBDTEnd.
                if (HasStart && HasEnd)
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, FBDTEnd) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, FBDTStart) > 0;
                else if (HasTrigger)
                {
                    // The first FREEBUSY period that overlaps the range ends the check with true.
                    // A period that cannot be parsed ends the check with false. A FREEBUSY list
                    // with no periods, or with none overlapping, leaves Result false.
                    for (int i = 0; i <= P.SubPropertyCount - 1; i++)
                    {
                        SubProp = P[i];
                        // Each period overwrites FBDTStart and FBDTEnd. This is harmless, because
                        // this loop runs only when the DTSTART/DTEND pair was not used.
                        if (!ParseCalDAVFreeBusyPeriod(SubProp.Value, ref FBDTStart, ref FBDTEnd))
                            return Result;
                        Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, FBDTEnd) < 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, FBDTStart) > 0;
                        if (Result)
                            return Result;
                    }
                }
            else
                {
                    // Without both DTSTART and DTEND and without any FREEBUSY list, the free/busy
                    // component never matches.
                    Result = false;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(Section.Name, "VALARM"))
            {
                // An alarm is evaluated against its parent component. An alarm without a parent,
                // or with a parent that is neither VEVENT nor VTODO, gives false.
                MasterSection = Section.Parent;
                if (MasterSection == null || !(SBStrUtils.__Global.StringEquals(MasterSection.Name, "VEVENT") || SBStrUtils.__Global.StringEquals(MasterSection.Name, "VTODO")))
                    return Result;

                // An alarm without exactly one TRIGGER never matches.
                P = Section["TRIGGER"];
                if (P == null || !P.IsSingle)
                    return Result;
                try
                {
                    TriggerDT = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);
                    // The trigger is first read as an absolute date-time. If that yields the empty
                    // date-time, the value is parsed as a duration. A value that is neither ends
                    // with false. HasDuration receives the sign flag, which is passed back to
                    // CalDAVDurationToDateTime in the sign position.
                    if (SBUtils.__Global.DateTimeEquals(TriggerDT, SBUtils.__Global.EmptyDateTime()) && !ParseCalDAVDuration(P.SingleProperty.Value, ref HasDuration, ref Trg_Weeks, ref Trg_Days, ref Trg_Hours, ref Trg_Min, ref Trg_Sec))
                        return Result;
                    DTRelated = P.SingleProperty.AttributeByName("RELATED");
                    // IsRelatedStart only records that a RELATED attribute exists; the decision
                    // below uses the attribute's value, copied into DTPropRelatedType. A missing
                    // attribute defaults to START.
                    IsRelatedStart = DTRelated != null;
                    if (IsRelatedStart)
                    {
                        DTPropRelatedType = DTRelated.Value;
                    }
                    else
                    {
                        DTPropRelatedType = "START";
                    }
                    P = Section["REPEAT"];
                    if (P != null && P.IsSingle)
                    {
                        // REPEAT gives the number of extra alarm firings. When REPEAT is absent,
                        // -1 marks that there are none, and the repeat pass below is skipped.
                        HasRepeats = SBStrUtils.__Global.StrToInt(P.SingleProperty.Value);
                    }
                    else
                    {
                        HasRepeats = -1;
                    }

                    P = Section["DURATION"];
                    IsAlarmDuration = P != null && P.IsSingle;
                    // The alarm's own DURATION is the spacing between repeats. It has its own sign
                    // flag and components, so it does not disturb the parent's duration read
                    // below.
                    if (IsAlarmDuration && !ParseCalDAVDuration(P.SingleProperty.Value, ref IsDurationNeg2, ref AlarmDur_Weeks, ref AlarmDur_Days, ref AlarmDur_Hours, ref AlarmDur_Min, ref AlarmDur_Sec))
                        return Result;
                    HasStart2 = false;
                    // The parent's DTSTART, DTEND, DURATION and DUE are read only to anchor a
                    // relative trigger. Any exception while reading them goes through the handler
                    // below.
                    P = MasterSection["DTSTART"];
                    HasStart = P != null && P.IsSingle;
                    if (HasStart)
                        EventStart = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);

                    P = MasterSection["DTEND"];
                    HasEnd = P != null && P.IsSingle;
                    if (HasEnd)
                        EventEnd = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);

                    P = MasterSection["DURATION"];
                    IsDuration = P != null && P.IsSingle;
                    if (IsDuration && !ParseCalDAVDuration(P.SingleProperty.Value, ref IsDurationNeg, ref Dur_Weeks, ref Dur_Days, ref Dur_Hours, ref Dur_Min, ref Dur_Sec))
                        return Result;

                    P = MasterSection["DUE"];
                    HasDue = P != null && P.IsSingle;
                    if (HasDue)
                        TaskEnd = EvaluateCalDAVTimeToDateTime(P, ref HasStart2);
        }
        catch (Exception E)
        {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw;
            return Result;
        }

        // An absolute trigger is tested as a single instant and returned straight away, so REPEAT
        // and the alarm DURATION are not considered for it.
        if (!SBUtils.__Global.DateTimeEquals(TriggerDT, SBUtils.__Global.EmptyDateTime()))
                {
                    Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, TriggerDT) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TriggerDT) > 0;
                    return Result;
                }

                // A trigger relative to START is computed from the parent's start.
                if (SBStrUtils.__Global.StringEquals(DTPropRelatedType, "START") && HasStart)
                {
                    // For a VTODO parent, EventStart also holds the task's DTSTART, because it was
                    // read from MasterSection.
                    TriggerDT = CalDAVDurationToDateTime(EventStart, HasDuration, Trg_Weeks, Trg_Days, Trg_Hours, Trg_Min, Trg_Sec);
                }
                else if ((SBStrUtils.__Global.StringEquals(MasterSection.Name, "VEVENT") && SBStrUtils.__Global.StringEquals(DTPropRelatedType, "END")))
                {
                    // An event's end is DTEND if present, otherwise DTSTART plus the event's
                    // signed DURATION. If neither can be formed, the alarm cannot be placed and
                    // gives false.
                    if (HasEnd)
                    {
                        TriggerDT = CalDAVDurationToDateTime(EventEnd, HasDuration, Trg_Weeks, Trg_Days, Trg_Hours, Trg_Min, Trg_Sec);
                    }
                    else if (HasStart && IsDuration)
                    {
                        EventEnd = CalDAVDurationToDateTime(EventStart, IsDurationNeg, Dur_Weeks, Dur_Days, Dur_Hours, Dur_Min, Dur_Sec);
                        TriggerDT = CalDAVDurationToDateTime(EventEnd, HasDuration, Trg_Weeks, Trg_Days, Trg_Hours, Trg_Min, Trg_Sec);
                    }
                    else
                    {
                        return Result;
                    }
                }
                else if ((SBStrUtils.__Global.StringEquals(MasterSection.Name, "VTODO") && SBStrUtils.__Global.StringEquals(DTPropRelatedType, "END")))
                {
                    // Mirrors the VEVENT case, with DUE in place of DTEND.
                    if (HasDue)
                    {
                        // For a task related to END, the trigger offset is applied to the DUE time.
                        TriggerDT = CalDAVDurationToDateTime(TaskEnd, HasDuration, Trg_Weeks, Trg_Days, Trg_Hours, Trg_Min, Trg_Sec);
                    }
                    else if (HasStart && IsDuration)
                    {
                        // EventEnd is reused here as scratch for the task's computed end, DTSTART
                        // plus its DURATION.
                        EventEnd = CalDAVDurationToDateTime(EventStart, IsDurationNeg, Dur_Weeks, Dur_Days, Dur_Hours, Dur_Min, Dur_Sec);
                        TriggerDT = CalDAVDurationToDateTime(EventEnd, HasDuration, Trg_Weeks, Trg_Days, Trg_Hours, Trg_Min, Trg_Sec);
                    }
                    else
                    {
                        return Result;
                    }
                }
                else
                {
                    // A RELATED value other than START or END, or START when the parent has no
                    // DTSTART, gives false.
                    return Result;
                }

        // The first firing of a relative trigger must lie in [Start, End_). For example, a parent
        // start at 10:00 and a trigger offset of fifteen minutes toward earlier time give 09:45,
        // which matches a range of 09:00 to 10:00.
        Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, TriggerDT) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TriggerDT) > 0;

                // Repeats are tried only when the first firing missed, the alarm has a DURATION
                // and REPEAT is positive.
                if (!Result && IsAlarmDuration && HasRepeats != -1 && HasRepeats > 0)
                {
                    // repeats are evenly spaced, so the repeats lying before the range are stepped over at once
                    DateTime FirstRepeat = CalDAVDurationToDateTime(TriggerDT, IsDurationNeg2, AlarmDur_Weeks, AlarmDur_Days, AlarmDur_Hours, AlarmDur_Min, AlarmDur_Sec);
                    // Step is the signed length of one repeat in ticks, measured from the trigger
                    // itself. It can be negative when the alarm duration carries a negative sign.
                    long Step = FirstRepeat.Ticks - TriggerDT.Ticks;
                    long Skip = 0;
                    // Skip counts repeats that cannot reach the range. For a forward step with
                    // trigger 0, Step 10 and Start 25: (25 + 9) / 10 - 1 = 2, so the repeats at 10
                    // and 20 are passed over and the loop tests 30 first. For a backward step with
                    // trigger 100, Step -10 and End_ 75: 25 / 10 = 2, so the repeats at 90 and 80
                    // are passed over and 70 is tested first.
                    if (Step > 0 && SBUtils.__Global.DateTimeCompare(TimeRange.Start, TriggerDT) > 0)
                        Skip = (TimeRange.Start.Ticks - TriggerDT.Ticks + Step - 1) / Step - 1;
                    else if (Step < 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TriggerDT) <= 0)
                        Skip = (TriggerDT.Ticks - TimeRange.End_.Ticks) / (-Step);
                    // Clamped so the loop never starts before the first repeat.
                    if (Skip < 0)
                        Skip = 0;
                    // When every one of the REPEAT firings lies before the range, the loop is not
                    // entered and Result stays false.
                    if (Skip < HasRepeats)
                    {
                        // Moves the trigger forward by the skipped repeats in one step. The loop
                        // then applies the duration once per remaining repeat, so only HasRepeats
                        // - Skip firings are computed.
                        TriggerDT = TriggerDT.AddTicks(Skip * Step);
                        for (long i = Skip; i <= HasRepeats - 1; i++)
                        {
                            // Each iteration advances by one alarm DURATION from the previous
                            // firing and tests that firing against [Start, End_).
                            TriggerDT = CalDAVDurationToDateTime(TriggerDT, IsDurationNeg2, AlarmDur_Weeks, AlarmDur_Days, AlarmDur_Hours, AlarmDur_Min, AlarmDur_Sec);
                            Result = SBUtils.__Global.DateTimeCompare(TimeRange.Start, TriggerDT) <= 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TriggerDT) > 0;
                            // With a zero step every repeat lands on the trigger already tested,
                            // so a single pass is enough.
                            if (Result || Step == 0)
                                break;
                            // Once the repeats have moved past the range in their direction of
                            // travel, no later repeat can match.
                            if ((Step > 0 && SBUtils.__Global.DateTimeCompare(TimeRange.End_, TriggerDT) <= 0) || (Step < 0 && SBUtils.__Global.DateTimeCompare(TimeRange.Start, TriggerDT) > 0))
                                break;
                        }
                    }
                }
            }
            else
            {
                // Component names other than the five handled above never match.
                Result = false;
            }
            return Result;
    }

    /// <summary>
    /// Returns -1 for the first date value earlier than CalDAVOptions.MinDateTime and 1 for the
    /// first one later than CalDAVOptions.MaxDateTime, or 0 if none is found. It checks this node's
    /// properties before its child sections and recurses depth-first, stopping at the first value
    /// out of limits.
    /// </summary>
    protected internal int CheckDateTimeLimits(SBVCard.TElDirInfo Di)
    {
              int I;
      SBVCard.TElDirInfoPropertiesList P;
      SBVCard.TElDirInfoProperty SubProp;
      string[] PNames;
      int J;
      DateTime V;
      int Result = 0;

      // first, process the props
      PNames = Di.GetPropertyNames();
      
      // A null name list skips straight to the child sections.
      if (PNames != null)
      {
        for(I = 0; I < PNames.Length; I++)
        {
                // Assumes every name returned by GetPropertyNames resolves to a list; a null one
                // would throw here, and nothing in this method catches that.
                P = Di[PNames[I]];
          for(J = 0; J <= P.SubPropertyCount - 1; J++)
          {
                  SubProp = P[J];
            // Every property value is tried as a CalDAV date-time, whatever the property is.
            V = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(SubProp.Value);
                    
            // Values that convert to the empty date-time are not compared against the limits.
            if (!SBUtils.__Global.DateTimeEquals(V, SBUtils.__Global.EmptyDateTime()))
            {
              if (SBUtils.__Global.DateTimeBefore(V, CalDAVOptions.MinDateTime))
              {
                Result = -1;
              }
              else if (SBUtils.__Global.DateTimeAfter(V, CalDAVOptions.MaxDateTime))
              {
                Result = 1;
              }
              else
              {
                Result = 0;
              }
              // The first value outside the limits decides the result. Values inside them set
              // Result back to 0 and the scan continues.
              if (Result != 0)
                return Result;
            }
          }
        }
      }

        // now, process the contained sections
        for (J = 0; J <= Di.SectionCount - 1; J++)
        {
          // A child's non-zero result is passed straight up. If every child returns 0, the method
          // returns 0.
          Result = CheckDateTimeLimits(Di.get_Sections(J));
          if (Result != 0)
            return Result;
        }

      return Result;
        }

    /// <summary>
    /// Adds to Count the number of ATTENDEE values on this node and on every nested section. Count
    /// is accumulated rather than reset, so the caller sets its starting value. For example, an
    /// event with two attendees that contains an alarm with one attendee adds 3.
    /// </summary>
    protected internal void GetAttendeeCount(SBVCard.TElDirInfo Di, ref int Count)
    {
            SBVCard.TElDirInfoPropertiesList P;

            // first, process the props

            P = Di["ATTENDEE"];
            // A node without ATTENDEE adds nothing, but its sections are still visited.
            if (P != null)
            {
                Count += P.SubPropertyCount;
            }

            // now, process the contained sections
            for (int I = 0; I <= Di.SectionCount - 1; I++)
            {
                // Count is passed by ref down the recursion, so every level adds to the same
                // total.
                GetAttendeeCount(Di.get_Sections(I), ref Count);
            }
        }
  }
}
