using System;

namespace GameCommon.Data
{
    // Marks a table row's id field with the entity category its ids belong to.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EidCategoryAttribute : Attribute
    {
        public EidHelper.Category Category { get; private set; }

        public EidCategoryAttribute(EidHelper.Category category)
        {
            Category = category;
        }
    }
}
