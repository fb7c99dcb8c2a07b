/*
 * Represents a date with an explicit BC/AD era on top of DateTime, which cannot hold years before
 * 1. BC years are stored as positive DateTime years with the era flag set. Each arithmetic method
 * therefore has to map DateTime's forward-running year onto a backward-running BC count, which
 * newDateInBCEra does for month, day and time steps and addYear does for year steps. The class
 * also converts to and from a key/value dictionary, formats a localized date string, and orders
 * dates with BC before AD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HistoricalDate : IComparable {

    public enum HistoricalDateEraType {
        BC = 0,
        AD = 1
    }
    public HistoricalDateEraType era { get; set; }
    public DateTime date { get; set; }

    public HistoricalDate() {
        this.date = DateTime.Now;
        this.era = HistoricalDateEraType.AD;
    }

    public void reset() {
        this.date = DateTime.Now;
        this.era = HistoricalDateEraType.AD;
    }

    public void setDate(int year, int month, int day, HistoricalDateEraType era = HistoricalDateEraType.AD) {
        // Zero or negative components are raised to 1. Values too large for DateTime, such as
        // month 13 or 30 February, make the constructor throw ArgumentOutOfRangeException. The
        // time of day is reset to midnight.
        this.date = new DateTime(year <= 0 ? 1 : year, (month <= 0) ? 1 : month, (day <= 0) ? 1 : day);
        this.era = era;
    }

    public void setTime(int hour, int minute, int second) {
        // Keeps the date and replaces the time, dropping any milliseconds; out-of-range values
        // throw from DateTime.
        this.date = new DateTime(this.date.Year, this.date.Month, this.date.Day, hour, minute, second);
    }

    public void setDateTime(int hour, int minute, int second, int year, int month, int day, HistoricalDateEraType era = HistoricalDateEraType.AD) {
        // Same clamping as setDate, with negative time parts raised to 0.
        this.date = new DateTime(year <= 0 ? 1 : year, (month <= 0) ? 1 : month, (day <= 0) ? 1 : day,
            hour < 0 ? 0 : hour, minute < 0 ? 0 : minute, second < 0 ? 0 : second);
        this.era = era;
    }

    public void setYear(int year) {
        // A negative year is stored as its absolute value in BC, so -44 becomes 44 BC; 0 becomes 1
        // AD through setDate's clamping.
        this.setDate(Math.Abs(year), this.date.Month, this.date.Day, year<0?HistoricalDateEraType.BC:HistoricalDateEraType.AD);
    }

    public string toDateString() {
        System.Globalization.CultureInfo culture = MonoSingleton<LocalizeManager>.Instance.currentCulture;
        // "yyyyy" pads the year to five digits, and the loop strips the padding, so year 34 prints
        // as "34" rather than "00034".
        string yearString = this.date.ToString("yyyyy", culture);//http://www.dotnetperls.com/10000
        while(yearString.StartsWith("0")) {
            yearString = yearString.Remove(0, 1);
        }
        string bcString = (this.era == HistoricalDateEraType.BC) ? string.Format(" {0}", L.str("General_BC_Era")) : string.Empty;
        // The day and month name are formatted with the localization manager's current culture,
        // and a localized era suffix is appended only for BC.
        return string.Format("{0} {1}{2}", this.date.ToString("d MMMMM", culture), yearString, bcString);
    }

    public void addMillenium(int increment) {
        this.addYear(increment * 1000);
    }

    public void addCentury(int increment) {
        this.addYear(increment * 100);
    }

    public void addDecade(int increment) {
        this.addYear(increment * 10);
    }

    public void addYear(int increment) {
        //No year 0 : BC year y is counted as 1 - y, so the era can change in either direction
        int signedYear = (era == HistoricalDateEraType.AD ? this.date.Year : 1 - this.date.Year) + increment;
        int newYear = signedYear >= 1 ? signedYear : 1 - signedYear;
        // The day is clamped to the target month's length, so 29 February moved into a non-leap
        // year becomes 28 February.
        int newDay = Math.Min(this.date.Day, DateTime.DaysInMonth(newYear, this.date.Month));
        this.date = new DateTime(newYear, this.date.Month, newDay, this.date.Hour, this.date.Minute, this.date.Second, this.date.Millisecond);
        this.era = signedYear >= 1 ? HistoricalDateEraType.AD : HistoricalDateEraType.BC;
    }

    public void addMonth(int increment) {
        // For AD dates the DateTime result is taken as is; for BC dates the year change has to be
        // reversed by newDateInBCEra.
        DateTime newDate = this.date.AddMonths(increment);
        if (era == HistoricalDateEraType.AD) {
            date = newDate;
        } else {
            //case BC Date is going to AD or stay in BC
            this.newDateInBCEra(newDate);
        }
    }

    public void addDay(int increment) {
        DateTime newDate = this.date.AddDays(increment);
        if (era == HistoricalDateEraType.AD) {
            date = newDate;
        } else {
            //case BC Date is going to AD or stay in BC
            this.newDateInBCEra(newDate);
        }
    }

    public void addWeek(int increment) {
        this.addDay(increment * 7);
    }

    public void addHour(int increment) {
        DateTime newDate = this.date.AddHours(increment);
        if (era == HistoricalDateEraType.AD) {
            date = newDate;
        } else {
            //case BC Date is going to AD or stay in BC
            this.newDateInBCEra(newDate);
        }
    }

    public void addHalfDay(int increment) {
        addHour(increment * 12);
    }

    public void addMinute(int increment) {
        DateTime newDate = this.date.AddMinutes(increment);
        if (era == HistoricalDateEraType.AD) {
            date = newDate;
        } else {
            //case BC Date is going to AD or stay in BC
            this.newDateInBCEra(newDate);
        }
    }

    public void addSecond(int increment) {
        DateTime newDate = this.date.AddSeconds(increment);
        if (era == HistoricalDateEraType.AD) {
            date = newDate;
        } else {
            //case BC Date is going to AD or stay in BC
            this.newDateInBCEra(newDate);
        }
    }

    public void newDateInBCEra(DateTime newDate) {
        // DateTime counts years forward while BC years count backward, so the year change is
        // mirrored. For example, 31 December 10 BC plus one day gives a DateTime in year 11, a
        // difference of +1, and so newYear 9: 1 January 9 BC.
        int bcYearDiff = newDate.Year - this.date.Year;
        int newYear = this.date.Year - bcYearDiff;
        if (era == HistoricalDateEraType.AD) {
            return;
        } else {//BC
            if (this.date.Year == newDate.Year) {
                date = newDate;
            }
            //different year
            if (newYear >= 1) {
                this.setDate(newYear, newDate.Month, newDate.Day, HistoricalDateEraType.BC);
                this.setTime(newDate.Hour, newDate.Minute, newDate.Second);
                return;
            } else {
                newYear = -newYear + 1;//No year 0 : examples: 150-2000 = -1850 | 15-2000=-1845  -> years added = 1850-45+1=1806
                // A mirrored year of 0 or less has passed 1 BC, so the date is rebuilt in AD. For
                // example, 31 December 1 BC plus one day gives newYear 0, which becomes 1 January
                // 1 AD.
                this.setDate(newYear, newDate.Month, newDate.Day);//define as AD
                this.setTime(newDate.Hour, newDate.Minute, newDate.Second);
            }
        }
    }

    public Dictionary<string, object> toDictionary() {
        // Milliseconds are not stored, so a round trip through fromDictionary loses them.
        return new Dictionary<string, object>()
        {
            {"year", this.date.Year},
            {"month", this.date.Month},
            {"day", this.date.Day},
            {"hour", this.date.Hour},
            {"minute", this.date.Minute},
            {"second", this.date.Second},
            {"bc", (era == HistoricalDateEraType.BC)}
        };
    }

    public bool fromDictionary(Dictionary<string, object> parser) {
        // The current value of each component is passed as the default for its key, and "bc"
        // defaults to false, i.e. AD.
        int year = ParserUtil.GetInt32(parser, "year", this.date.Year);
        int month = ParserUtil.GetInt32(parser, "month", this.date.Month);
        int day = ParserUtil.GetInt32(parser, "day", this.date.Day);
        int hour = ParserUtil.GetInt32(parser, "hour", this.date.Hour);
        int minute = ParserUtil.GetInt32(parser, "minute", this.date.Minute);
        int sencond = ParserUtil.GetInt32(parser, "second", this.date.Second);
        bool bc = ParserUtil.GetBoolean(parser, "bc", false);
        // Values go through setDateTime's clamping, but out-of-range values can still throw from
        // DateTime. The method returns true whenever it doesn't throw.
        this.setDateTime(hour, minute, sencond, year, month, day, bc?HistoricalDateEraType.BC:HistoricalDateEraType.AD);
        return true;
    }

    //order is AD (today / year 1900 / year 34) =>  BC (year 34 / year 1 / year [-1898])
    public int CompareTo(object obj) {
        if (obj == null) return 1;        
        HistoricalDate otherDate = obj as HistoricalDate;
        if (otherDate != null) {
            // A BC date always sorts before an AD date, whatever the dates are.
            if (this.era == HistoricalDateEraType.BC && otherDate.era == HistoricalDateEraType.AD) {
                return -1;
            }
            if (this.era == HistoricalDateEraType.AD && otherDate.era == HistoricalDateEraType.BC) {
                return 1;
            }
            if (this.era == HistoricalDateEraType.AD) {
                return this.date.CompareTo(otherDate.date);
            } else {
                // Within BC the whole DateTime comparison is negated, so 100 BC sorts before 50
                // BC.
                return this.date.CompareTo(otherDate.date) * -1;
            }
        } else
            throw new ArgumentException("Object is not a HistoricalDate");
    }

    public override string ToString() {
        return string.Format("{0} {1}", date.ToString(), era.ToString());
    }
}
