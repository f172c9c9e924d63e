/*
 * Festival records share a time window tested as a half-open interval, and a lazy validation that
 * subclasses extend by yielding the base results before their own. ValidationResult pairs a
 * message with the property names it concerns.
 */
using System;
using System.Collections.Generic;
using Core.Utility;

namespace GameCommon.Data
{
    // An event that runs from StartTime to EndTime (service time) in the listed countries,
    // or everywhere when Countries is empty.
    public abstract class Festival
    {
        public class ValidationResult
        {
            public string ErrorMessage { get; set; }
            public string[] PropertyNames { get; set; }

            public override string ToString()
            {
                // A null PropertyNames gives an empty prefix (": message"); the base check prints
                // "StartTime, EndTime: EndTime must come after StartTime."
                return string.Join(", ", PropertyNames ?? new string[0]) + ": " + ErrorMessage;
            }
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string[] Countries { get; set; }

        public bool IsActive(DateTime now)
        {
            // Active at StartTime but not at EndTime, so a festival ending at T and another
            // starting at T never run together.
            return StartTime <= now && now < EndTime;
        }

        public bool IsActiveNow
        {
            get { return IsActive(Clock.ServiceNow); }
        }

        public virtual IEnumerable<ValidationResult> Validate()
        {
            // Equal times fail too, as such a window could never be active; nothing here runs
            // until the caller enumerates the result.
            if (EndTime <= StartTime)
                yield return ValidateSingle("EndTime must come after StartTime.", "StartTime", "EndTime");
        }

        public ValidationResult ValidateSingle(string errorMessage, params string[] propertyNames)
        {
            return new ValidationResult { ErrorMessage = errorMessage, PropertyNames = propertyNames };
        }
    }
}
