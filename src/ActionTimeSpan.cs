/*
 * Pairs an identifier with an action to run and a time span. Equality and hashing use the Id
 * alone, so two instances that share an Id count as duplicates in sets and as the same dictionary
 * key.
 */
using System;

namespace PrivoNia
{
    public class ActionTimeSpan
    {
        public string Id { get; set; }

        public Action ActionToExecute { get; set; }

        public TimeSpan Laps { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ActionTimeSpan;
            return other != null && Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
