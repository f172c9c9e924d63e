namespace GameCommon.Utility
{
    // Checks a user or guild name: its length in characters between min and max, and only letters, digits and the
    // rule's SpecialCharacters (no blanks). The results carry the names of both client generations.
    public static class NameChecker
    {
        public enum Result
        {
            Ok,
            EmptyString,
            UnderMinLength = EmptyString,
            ExceedLength,
            OverMaxLength = ExceedLength,
            ContainsUnexpectedChar,
            ExceptionCharacters = ContainsUnexpectedChar,
        }

        public static Result Check(string name, int minLength, int maxLength)
        {
            if (string.IsNullOrEmpty(name) || name.Length < minLength)
                return Result.EmptyString;
            if (name.Length > maxLength)
                return Result.ExceedLength;

            var specials = Data.GameRule.Data != null ? Data.GameRule.Data.SpecialCharacters : null;
            foreach (var c in name)
            {
                if (char.IsLetterOrDigit(c))
                    continue;
                if (specials != null && specials.IndexOf(c) >= 0 && !char.IsWhiteSpace(c))
                    continue;
                return Result.ContainsUnexpectedChar;
            }
            return Result.Ok;
        }
    }
}
