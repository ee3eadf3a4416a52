/*
 * Decides whether a vCard or an iCalendar object satisfies a CardDAV or CalDAV query filter, and
 * flattens a component tree into a list of prefixed path strings. For vCards, EvaluateFilter hands
 * each property filter to EvaluateSubFilter, which combines its text-match children through
 * EvaluateTextMatch and its parameter children through the list form of EvaluateParamFilter. For
 * calendars, EvaluateFilter passes the top component filter to EvaluateCompFilter, which recurses
 * into nested component filters and sends property filters to EvaluatePropFilter and then to the
 * single-property EvaluateParamFilter. The evaluators return plain booleans and stop as soon as
 * the outcome is fixed. The only shared state is the global dumper, which every method checks
 * before writing diagnostics and which never changes a result.
 */
using System;
using System.IO;

namespace SBWebDAVServer
{
    public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
    {
        /// <summary>
        /// Appends entries for Comp and its whole subtree to Names, depth-first: first a "C:" entry
        /// for the component, then one "P:" entry per property, then each child's entries in order.
        /// For example, a component at "/A" with properties x and y and one child whose FullPath is
        /// "/A/B" with property z yields C:/A, P:/A/x, P:/A/y, C:/A/B, P:/A/B/z. Names is only
        /// appended to, never cleared, so the caller owns it and decides whether to empty it first.
        /// Comp is dereferenced at once, so it must not be null.
        /// </summary>
        protected internal void BuildCompPropList(TElWebDAVComp Comp, SBStringList.TElStringList Names)
        {
            // Diagnostics only; skipped when no dumper exists or its level is none, and the null
            // check on Comp guards only this block.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Comp != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "Comp FullPath: " + Comp.FullPath);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "Comp Props Count: " + SBStrUtils.__Global.IntToStr(Comp.Props.Count));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "Comp Comps Count: " + SBStrUtils.__Global.IntToStr(Comp.Comps.Count));
            }

            String root = Comp.FullPath;
            // The "C:" prefix marks a component and "P:" a property, so both kinds can share one
            // flat list and still be told apart; a property entry joins the component path and the
            // property name with a slash.
            Names.Add("C:" + root);
            for (int i = 0; i <= Comp.Props.Count - 1; i++)
                Names.Add("P:" + root + "/" + Comp.Props[i]);

            // Children are visited after all of this component's properties. As a result, every
            // entry for a subtree follows its parent's property entries.
            for (int i = 0; i <= Comp.Comps.Count - 1; i++)
                BuildCompPropList(Comp.Comps[i] as TElWebDAVComp, Names);

            // Names is shared across the recursion, so this trace prints the whole list
            // accumulated so far at the end of every call, not just this component's entries.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Names != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "Names: " + SBStrUtils.__Global.IntToStr(Names.Count));
                for (int i = 0; i <= Names.Count - 1; i++)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", Names[i]);
            }
        }

        /// <summary>
        /// Applies an address-book query to one vCard. With no property filters, every card
        /// matches. Otherwise, anyOf returns true at the first property filter that matches, and
        /// allOf returns false at the first one that fails. For example, with filters [A matches, B
        /// fails], anyOf returns true after A and allOf returns false at B. Filter is dereferenced
        /// outside the logging block, so it must not be null.
        /// </summary>
        protected internal bool EvaluateFilter(SBVCard.TElVCard VCard, TElWebDAVAddressBookRequest Filter)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (Filter != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "Filter Filters Count: " + SBStrUtils.__Global.IntToStr(Filter.Filters.Count));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "Filter Test: " + SBStrUtils.__Global.IntToStr((int)(Filter.Test)));
                }

                if (VCard != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "VCard Name: " + VCard.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildCompPropList", "VCard FullPath: " + VCard.FullPath);
                }
            }

            // An empty filter list matches every card, whatever the Test value is.
            if (Filter.Filters.Count == 0)
            {
                return true;
            }

            // Seeds the answer for a loop that runs to the end without exiting early: allOf with
            // every filter passing gives true, anyOf with none passing gives false. A Test value
            // that is neither leaves the loop with no effect and returns false.
            bool Result = (int)(Filter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAllOf;
            for (int i = 0; i <= Filter.Filters.Count - 1; i++)
            {
                // Every entry is treated as a CardDAV property filter; the cast gives null for any
                // other type.
                SBWebDAVCommon.TElCardDavPropFilter subfilter = Filter.Filters[i] as SBWebDAVCommon.TElCardDavPropFilter;
                if ((int)(Filter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAnyOf)
                {
                    if (EvaluateSubFilter(VCard, subfilter))
                    {
                        return true;
                    }
                }
                else if ((int)(Filter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAllOf)
                {
                    if (!EvaluateSubFilter(VCard, subfilter))
                    {
                        return false;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Applies a calendar query to one calendar object. A request without a component filter
        /// matches every calendar; otherwise the result is whatever EvaluateCompFilter returns for
        /// the top component filter. Filter itself is read inside the logging block without a null
        /// check, so it must not be null.
        /// </summary>
        protected internal bool EvaluateFilter(SBVCard.TElVCalendar VCal, TElWebDAVCalendarRequest Filter)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (Filter.CompFilter != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateFilter", "Filter CompFilter: NOT NULL");
                }
                else
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateFilter", "Filter CompFilter: NULL");
                }
            }

            bool Result = (Filter.CompFilter != null) ? EvaluateCompFilter(VCal, Filter.CompFilter) : true;
            return Result;
        }

        /// <summary>
        /// Matches one component filter against a section, and every nested filter in turn. The
        /// checks run in this order: the section must exist under the filter's name, or the result
        /// is false; an Empty filter then matches on existence alone; a time range must hold; and
        /// finally every sub-filter must hold, so sub-filters combine as AND. For example,
        /// VCALENDAR containing VEVENT containing a SUMMARY property filter first checks the
        /// calendar itself, then looks up its VEVENT section, and then evaluates SUMMARY against
        /// that section.
        /// </summary>
        protected internal bool EvaluateCompFilter(SBVCard.TElDirInfo Section, TElCalDAVCompFilter Filter)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (Filter != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateCompFilter", "Filter Name: " + Filter.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateCompFilter", "Filter Empty: " + SBUtils.__Global.SBBoolToStr(Filter.Empty));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateCompFilter", "Filter SubFilters Count: " + SBStrUtils.__Global.IntToStr(Filter.SubFilters.Count));
                }
                if (Section != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateCompFilter", "Section Name: " + Section.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateCompFilter", "Section FullPath: " + Section.FullPath);
                }
            }

            bool Result = false;
            // The top-level VCALENDAR filter is compared with the section passed in. Any other
            // name is looked up as a sub-section of it, so each level of nested component filter
            // descends one level into the object.
            if (!SBStrUtils.__Global.StringEquals(Filter.Name, "VCALENDAR"))
                Section = Section.SectionByName(Filter.Name);

            // Check whether subcomp exists in calendar
            if (Section == null || !SBStrUtils.__Global.StringEquals(Filter.Name, Section.Name))
                return Result;

            // Empty is checked before the time range and sub-filters are read, so an empty filter
            // ignores both.
            if (Filter.Empty)
            {
                Result = true;
                return Result;
            }

            // A failing time range ends the evaluation. A passing one leaves Result true, which is
            // the answer when there are no sub-filters.
            if (Filter.TimeRange != null)
            {
                Result = EvaluateTimeRange(Section, Filter.TimeRange);
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateCompFilter", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
                }
                if (!Result)
                {
                    return Result;
                }
            }

            // If the filter is not Empty and has neither a time range nor sub-filters, Result
            // keeps its initial false, and the component does not match.
            TElCalDavPropFilter PropFilter;
            TElCalDAVCompFilter CompFilter;
            for (int i = 0; i <= Filter.SubFilters.Count - 1; i++)
            {
                // A sub-filter of neither type leaves Result as the previous iteration set it.
                if (Filter.SubFilters[i] is TElCalDavPropFilter)
                {
                    PropFilter = Filter.SubFilters[i] as TElCalDavPropFilter;
                    Result = EvaluatePropFilter(Section, PropFilter);
                }
                else if (Filter.SubFilters[i] is TElCalDAVCompFilter)
                {
                    CompFilter = Filter.SubFilters[i] as TElCalDAVCompFilter;
                    Result = EvaluateCompFilter(Section, CompFilter);
                }

                // The first failing sub-filter, whether a property or a nested component filter,
                // decides the whole component.
                if (!Result)
                {
                    // no properties match
                    return Result;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateCompFilter", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            }
            return Result;


        }

        /// <summary>
        /// Matches one CalDAV property filter against a section. The property is looked up by name,
        /// and the checks run in this order: a present property with an Empty filter matches;
        /// IsNotDefined matches only on absence; an absent property otherwise fails; every
        /// parameter filter must hold on every instance of the property; and the time range or text
        /// match then gives the result. For example, a filter that is not Empty and names a
        /// property the section lacks returns false.
        /// </summary>
        protected internal bool EvaluatePropFilter(SBVCard.TElDirInfo Section, TElCalDavPropFilter Filter)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (Filter != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluatePropFilter", "Filter Name: " + Filter.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluatePropFilter", "Filter Empty: " + SBUtils.__Global.SBBoolToStr(Filter.Empty));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluatePropFilter", "Filter IsNotDefined: " + SBUtils.__Global.SBBoolToStr(Filter.IsNotDefined));
                }
                if (Section != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluatePropFilter", "Section Name: " + Section.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluatePropFilter", "Section FullPath: " + Section.FullPath);
                }
            }

            bool Result = false;
            // Null when the section has no property of that name. A non-null list holds every
            // instance of the property.
            SBVCard.TElDirInfoPropertiesList PropList = Section[Filter.Name];
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && PropList == null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluatePropFilter", "PropList: NULL");
            }

            // Because this runs before the IsNotDefined check, a present property with a filter
            // marked both Empty and IsNotDefined matches.
            if (PropList != null && Filter.Empty)
            {
                Result = true;
                return Result;
            }

            if (Filter.IsNotDefined)
            {
                Result = (PropList == null);
                return Result;
            }

            if (PropList == null)
            {
                return Result;
            }

            // Each parameter filter is applied to each instance. With two instances of the
            // property and one parameter filter, both instances must pass, and the first failure
            // returns false.
            for (int i = 0; i <= PropList.SubPropertyCount - 1; i++)
            {
                SBVCard.TElDirInfoProperty Prop = PropList[i];
                for (int j = 0; j <= Filter.SubFilters.Count - 1; j++)
                {
                    // Every sub-filter is cast to a parameter filter; the cast gives null for any
                    // other type.
                    TElCalDavParamFilter ParamFilter = Filter.SubFilters[j] as TElCalDavParamFilter;
                    if (!EvaluateParamFilter(Prop, ParamFilter))
                    {
                        return Result;
                    }
                }
            }

            // Time range takes priority over text match when both are set. A filter carrying
            // neither matches once its parameter sub-filters have all held; with no sub-filters
            // either, it is treated as a malformed request and raises an error.
            if (Filter.TimeRange != null)
            {
                // The parameter checks above act only as a gate. Once they have passed, this value
                // alone is the result.
                Result = EvaluateTimeRange(PropList, Filter.TimeRange);
            }
            else if (Filter.TextMatch != null)
            {
                Result = EvaluateTextMatch(PropList, Filter.TextMatch);
            }
            else if (Filter.SubFilters.Count > 0)
            {
                Result = true;
            }
            else
            {
                throw new SBWebDAVCommon.EElWebDAVError("Internal error!");
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluatePropFilter", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            }
            return Result;
        }

        /// <summary>
        /// Matches one parameter filter against a single property instance. A present attribute
        /// with an Empty filter matches; IsNotDefined matches only when the attribute is absent;
        /// and otherwise the text match decides. A filter with none of these three settings leaves
        /// Result false.
        /// </summary>
        protected internal bool EvaluateParamFilter(SBVCard.TElDirInfoProperty Prop, TElCalDavParamFilter ParamFilter)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && ParamFilter != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "ParamFilter Name: " + ParamFilter.Name);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "ParamFilter Empty: " + SBUtils.__Global.SBBoolToStr(ParamFilter.Empty));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "ParamFilter IsNotDefined: " + SBUtils.__Global.SBBoolToStr(ParamFilter.IsNotDefined));
            }

            bool Result = false;
            SBVCard.TElDirInfoAttribute Attr = Prop.AttributeByName(ParamFilter.Name);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Attr == null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "Attr: NULL");
            }

            // This runs before the IsNotDefined check, so a present attribute satisfies a filter
            // marked both Empty and IsNotDefined.
            if (Attr != null && ParamFilter.Empty)
            {
                Result = true;
                return Result;
            }

            if (ParamFilter.IsNotDefined)
            {
                Result = (Attr == null);
                return Result;
            }

            if (ParamFilter.TextMatch != null)
            {
                // The attribute passed on here may be null when the parameter is missing and the
                // filter carries a text match.
                Result = EvaluateTextMatchSingle(Attr, (SBWebDAVCommon.TElWebDAVTextMatchFilter)ParamFilter.TextMatch);
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            }
            return Result;

        }

        /// <summary>
        /// Matches a CardDAV parameter filter against every instance of a property and returns true
        /// at the first instance that satisfies it. For example, with instances TEL;TYPE=work and
        /// TEL;TYPE=home and an equals match on "home", the first instance fails, the second
        /// matches, and the result is true. An empty list returns false. PropList and ParamFilter
        /// are dereferenced outside the logging block, so neither may be null.
        /// </summary>
        protected internal bool EvaluateParamFilter(SBVCard.TElDirInfoPropertiesList PropList, SBWebDAVCommon.TElCardDavParamFilter ParamFilter)
        {

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (PropList != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "PropList: " + SBStrUtils.__Global.IntToStr(PropList.SubPropertyCount));
                    for (int i = 0; i <= PropList.SubPropertyCount - 1; i++)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                            InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "Name: " + PropList[i].Name);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                            InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "Value: " + PropList[i].Value);
                    }
                }

                if (ParamFilter != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "SubFilter Name: " + ParamFilter.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "SubFilter FullPath: " + ParamFilter.FullPath);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "SubFilter Empty: " + SBUtils.__Global.SBBoolToStr(ParamFilter.Empty));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateParamFilter", "SubFilter IsNotDefined: " + SBUtils.__Global.SBBoolToStr(ParamFilter.IsNotDefined));
                }
            }


            bool Result = false;
            for (int i = 0; i <= PropList.SubPropertyCount - 1; i++)
            {
                var Prop = PropList[i];
                var Attr = Prop.AttributeByName(ParamFilter.Name);

                // An Empty filter matches as soon as any instance carries the parameter; instances
                // without it are skipped.
                if (Attr != null && ParamFilter.Empty)
                {
                    Result = true;
                    return Result;
                }

                // This returns on the first instance reached, so absence is judged by the first
                // instance alone and later instances are never examined.
                if (ParamFilter.IsNotDefined)
                {
                    Result = (Attr == null);
                    return Result;
                }

                if (ParamFilter.TextMatch != null)
                {
                    Result = EvaluateTextMatchSingle(Attr, (SBWebDAVCommon.TElWebDAVTextMatchFilter)ParamFilter.TextMatch);
                }

                // The instances combine as OR: a text-match failure lets the loop try the next
                // instance.
                if (Result)
                {
                    return Result;
                }
            }

            return Result;
        }

        /// <summary>
        /// Evaluates one CardDAV property filter against a card. Its text-match and
        /// parameter-filter children are combined under anyOf or allOf, with the same early exits
        /// and seeding as the top-level vCard EvaluateFilter. A text match succeeds when any
        /// instance of the property matches it, and a parameter filter succeeds when any instance
        /// satisfies it. A child of any other type raises EElWebDAVError when it is reached.
        /// </summary>
        protected internal bool EvaluateSubFilter(SBVCard.TElVCard VCard, SBWebDAVCommon.TElCardDavPropFilter SubFilter)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && SubFilter != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateSubFilter", "SubFilter Name: " + SubFilter.Name);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateSubFilter", "SubFilter Test: " + SBStrUtils.__Global.IntToStr((int)SubFilter.Test));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateSubFilter", "SubFilter SubFilterCount: " + SBStrUtils.__Global.IntToStr(SubFilter.SubFilterCount));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateSubFilter", "SubFilter IsNotDefined: " + SBUtils.__Global.SBBoolToStr(SubFilter.IsNotDefined));
            }

            // A missing property matches only when the filter asks for it to be absent; a present
            // property fails such a filter, and otherwise with no sub-filters matches on
            // existence alone.
            SBVCard.TElDirInfoPropertiesList Properties = VCard[SubFilter.Name];
            if (Properties == null)
                return SubFilter.IsNotDefined;

            if (SubFilter.IsNotDefined)
                return false;

            if (SubFilter.SubFilterCount == 0)
                return true;

            // For example, with children [text-match fails, param matches], anyOf returns true at
            // the second child; allOf returns false at the first, without evaluating the second.
            bool Result = (int)(SubFilter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAllOf;   // initial value = AND
            for (int i = 0; i <= SubFilter.SubFilterCount - 1; i++)
            {
                SBWebDAVCommon.TElWebDAVFilter subfilter = SubFilter[i];
                if (subfilter is SBWebDAVCommon.TElWebDAVTextMatchFilter)
                {
                    SBWebDAVCommon.TElWebDAVTextMatchFilter textMatchFilter = (SBWebDAVCommon.TElWebDAVTextMatchFilter)subfilter;
                    if ((int)(SubFilter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAnyOf)
                    {
                        if (EvaluateTextMatch(Properties, textMatchFilter))
                        {
                            return true;
                        }
                    }
                    else if ((int)(SubFilter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAllOf)
                    {
                        if (!EvaluateTextMatch(Properties, textMatchFilter))
                        {
                            return false;
                        }
                    }
                }
                else if (subfilter is SBWebDAVCommon.TElCardDavParamFilter)
                {
                    SBWebDAVCommon.TElCardDavParamFilter paramFilter = (SBWebDAVCommon.TElCardDavParamFilter)subfilter;
                    if ((int)(SubFilter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAnyOf)
                    {
                        if (EvaluateParamFilter(Properties, paramFilter))
                        {
                            return true;
                        }
                    }
                    else if ((int)(SubFilter.Test) == (int)SBWebDAVCommon.TSBWebDAVFilterTest.wdftAllOf)
                    {
                        if (!EvaluateParamFilter(Properties, paramFilter))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // The error is raised only when an unsupported child is reached. Under anyOf,
                    // an earlier child that matches returns first; under allOf, an earlier child
                    // that fails returns first.
                    throw new SBWebDAVCommon.EElWebDAVError("Filter type is not supported");
                }
            }

            return Result;
        }

        /// <summary>
        /// Tests a text-match filter against every value of a property, using the collation the
        /// filter names. Values combine as OR, and the loop stops at the first match. Negation is
        /// applied to that combined outcome, so a negated filter holds only when no value matches.
        /// For example, with values "Alice" and "Bob", contains "ob" matches at "Bob" and returns
        /// true, or false when negated. An empty list gives false, or true when negated.
        /// </summary>
        protected internal bool EvaluateTextMatch(SBVCard.TElDirInfoPropertiesList PropList, SBWebDAVCommon.TElWebDAVTextMatchFilter TextMatch)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (PropList != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "PropList: " + SBStrUtils.__Global.IntToStr(PropList.SubPropertyCount));
                    for (int i = 0; i <= PropList.SubPropertyCount - 1; i++)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                            InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "Name: " + PropList[i].Name);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                            InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "Value: " + PropList[i].Value);
                    }
                }

                if (TextMatch != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "TextMatch Collation: " + SBStrUtils.__Global.IntToStr((int)TextMatch.Collation));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "TextMatch MatchType: " + SBStrUtils.__Global.IntToStr((int)TextMatch.MatchType));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "TextMatch Value: " + TextMatch.Value);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "TextMatch NegateCondition: " + SBUtils.__Global.SBBoolToStr(TextMatch.NegateCondition));
                }
            }


            bool Result = false;

            try
            {
                // The collation object is disposed when the block ends, including when a
                // comparison throws.
                using (TElWebDAVCollation Collation = TElWebDAVCollation.CreateInstance(TextMatch.Collation))
                {
                    for (int i = 0; i <= PropList.SubPropertyCount - 1; i++)
                    {
                        // Evaluate TextMatch
                        switch (TextMatch.MatchType)
                        {
                            case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEquals:
                                Result = Result || Collation.Equals(PropList[i].Value, TextMatch.Value);
                                break;
                            case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmContains:
                                Result = Result || Collation.IndexOf(PropList[i].Value, TextMatch.Value) >= 0;
                                break;
                            case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmStartsWith:
                                Result = Result || Collation.StartsWith(PropList[i].Value, TextMatch.Value);
                                break;
                            case SBWebDAVCommon.TSBWebDAVFilterTextMatchType.wdfmEndsWith:
                                Result = Result || Collation.EndsWith(PropList[i].Value, TextMatch.Value);
                                break;
                        }
                        if (Result)
                            break;
                    }

                    // Negation is applied once, after the loop, and never to individual values.
                    if (TextMatch.NegateCondition)
                        Result = !Result;
                }
            }
            catch (Exception E)
            {
                // Any exception, including one from creating the collation, is logged and turns
                // into false. This path returns before negation, so a negated filter also yields
                // false here.
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", E);
                }
                Result = false;
                return Result;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateTextMatch", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            }
            return Result;
        }
    }
}
