/*
 * Base layout that cleans the message text of every logging event before a subclass formats it.
 * Format fixes the event's data, swaps in a sanitized message, builds a new event from that data
 * and passes it to FormatMessage, which each subclass supplies. Sanitizing normalizes the string,
 * then replaces each character whose Unicode category is not on the allowed list with a space.
 */
using log4net.Core;
using log4net.Layout;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Torritix.Obviria.Logger.Log4NetLib.Layout
{
    public abstract class SanitizedLayout : LayoutSkeleton
    {

        /// <summary>
        /// Twenty-two categories are allowed. The eight left out are control, format, surrogate,
        /// private-use, unassigned, line separator, paragraph separator and other number, so tabs,
        /// line breaks, superscript digits like '²' and fractions like '½' all become spaces.
        /// </summary>
        readonly List<System.Globalization.UnicodeCategory> _AllowedUnicodeCategories = new List<System.Globalization.UnicodeCategory>
                                                                                           {

                                                                                               System.Globalization.UnicodeCategory.ClosePunctuation,             //Pe
                                                                                               System.Globalization.UnicodeCategory.ConnectorPunctuation,         //Pc
                                                                                               System.Globalization.UnicodeCategory.CurrencySymbol,               //Sc
                                                                                               System.Globalization.UnicodeCategory.DashPunctuation,              //Pd
                                                                                               System.Globalization.UnicodeCategory.DecimalDigitNumber,           //Nd
                                                                                               System.Globalization.UnicodeCategory.EnclosingMark,                //Me
                                                                                               System.Globalization.UnicodeCategory.FinalQuotePunctuation,        //Pf
                                                                                               System.Globalization.UnicodeCategory.InitialQuotePunctuation,      //Pi
                                                                                               System.Globalization.UnicodeCategory.LetterNumber,                 //Nl
                                                                                               System.Globalization.UnicodeCategory.LowercaseLetter,              //Ll
                                                                                               System.Globalization.UnicodeCategory.MathSymbol,                   //Sm
                                                                                               System.Globalization.UnicodeCategory.ModifierLetter,               //Lm
                                                                                               System.Globalization.UnicodeCategory.ModifierSymbol,               //Sk
                                                                                               System.Globalization.UnicodeCategory.NonSpacingMark,               //Mn
                                                                                               System.Globalization.UnicodeCategory.OpenPunctuation,              //Ps
                                                                                               System.Globalization.UnicodeCategory.OtherLetter,                  //Lo
                                                                                               System.Globalization.UnicodeCategory.OtherPunctuation,             //Po
                                                                                               System.Globalization.UnicodeCategory.OtherSymbol,                  //So
                                                                                               System.Globalization.UnicodeCategory.SpaceSeparator,               //Zs
                                                                                               System.Globalization.UnicodeCategory.SpacingCombiningMark,         //Mc
                                                                                               System.Globalization.UnicodeCategory.TitlecaseLetter,              //Lt
                                                                                               System.Globalization.UnicodeCategory.UppercaseLetter               //Lu

                                                                                           };

        /// <summary>
        /// Sealed so that no subclass can write an event unless its message has first passed
        /// through Sanitize.
        /// </summary>
        public sealed override void Format(TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
        {

            //loggingEvent is readonly, return a new logging event using modified values
            LoggingEventData loggingData = loggingEvent.GetLoggingEventData(FixFlags.All);

            // Only the message, read from the incoming event, is cleaned. The exception text,
            // properties and other fields in loggingData keep their fixed values and reach
            // FormatMessage unchanged.
            loggingData.Message = Sanitize(loggingEvent.GetLoggingEventData().Message);

            var newLog = new log4net.Core.LoggingEvent(loggingData);

            // FormatMessage receives this rebuilt event, never the one log4net passed in.
            FormatMessage(writer, newLog);

        }

        protected abstract void FormatMessage(TextWriter writer, log4net.Core.LoggingEvent loggingEvent);

        protected string Sanitize(string format)
        {

            // A null message stays null rather than becoming an empty string.
            if (format == null)
                return null;

            //We do a normalize to remove Accent modifiers from the resulting string. This makes messages safer to digest by some street appenders.

            format = format.Normalize();

            // Normalize with no argument uses form C, which merges a letter and a following
            // combining mark into one precomposed character where one exists, so 'e' plus U+0301
            // becomes 'é', a lowercase letter that is kept. Each character outside the allowed
            // categories is then replaced by a space, one per UTF-16 unit, so the length does not
            // change. A tab becomes one space, a CR LF pair becomes two, and an emoji stored as a
            // surrogate pair also becomes two. A character that repeats in the rejected list is
            // simply replaced again, with no further effect.
            return format.Where(c => !_AllowedUnicodeCategories.Contains(System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c)))
                         .ToList()
                         .Aggregate(format, (thisString, invalidCharacter) => thisString.Replace(invalidCharacter, ' '));

        }

    }

}
