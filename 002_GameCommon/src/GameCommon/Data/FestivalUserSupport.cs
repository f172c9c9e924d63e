/*
 * Defines a festival that hands out daily support rewards to new or returning users. Its
 * validation checks every reward day flagged for conversion to the user's element, and each
 * character reward in it must name an existing character that can convert to fire, water and wood.
 * Its own errors are yielded first, then the base festival's results.
 */
using System.Collections.Generic;

namespace GameCommon.Data
{
    public class FestivalUserSupport : Festival
    {
        /// <summary>
        /// One day's reward bundle; the flag marks its character rewards for conversion to the
        /// user's element.
        /// </summary>
        public class SupportReward
        {
            public Goods[] Rewards { get; set; }
            public string IconName { get; set; }
            public bool ConvertToUserElement { get; set; }
        }

        public enum UserSupportType
        {
            NewUser,
            ReturnUser,
        }

        public UserSupportType UserType { get; set; }
        public SupportReward[] DailyRewards { get; set; }
        public int ReturnUserTriggerDays { get; set; }

        /// <summary>
        /// Lazy iterator: nothing is checked until the caller enumerates the results.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate()
        {
            foreach ( var daily in DailyRewards )
            {
                // Unflagged days are skipped entirely, even if they contain characters.
                if ( !daily.ConvertToUserElement ) continue;
                foreach ( var reward in daily.Rewards )
                {
                    // Other goods in a flagged day are ignored; for a character reward, Value is
                    // looked up as the character id.
                    if ( reward.Type != GoodsType.Character ) continue;
                    var character = Character.Table.TryGet( reward.Value );
                    if ( character == null )
                    {
                        yield return new ValidationResult
                        {
                            ErrorMessage = string.Format( "존재하지 않는 캐릭터[{0}]에 속성 변환 옵션을 지정하였습니다.",
                                reward.Value ),
                            PropertyNames = new string[]
                            {
                                "Rewards",
                                "ConvertToUserElement"
                            }
                        };
                        // A missing character gets one error and skips the element check, which
                        // would otherwise dereference null.
                        continue;
                    }
                    // All three conversions must exist; a character with fire and water forms but
                    // no wood form still gets an error.
                    if
                    (
                        character.GetElementConvertedCharacter( CharacterElement.Fire ) != null &&
                        character.GetElementConvertedCharacter( CharacterElement.Water ) != null &&
                        character.GetElementConvertedCharacter( CharacterElement.Wood ) != null
                    )
                    {
                        continue;
                    }

                    yield return new ValidationResult
                    {
                        ErrorMessage = string.Format( "속성 전환이 불가능한 캐릭터[{0}, {1}]에 속성 변환 옵션을 지정하였습니다.",
                            character.Id, character.Name ),
                        PropertyNames = new string[]
                        {
                            "Rewards",
                            "ConvertToUserElement"
                        }
                    };
                }
            }

            // Base festival checks run last, after all reward errors.
            foreach (var v in base.Validate()) yield return v;
        }
    }
}
