/*
 * Marks a property with SQLite's MaxLength limit, 1000 unless another length is passed.
 */
using SQLite;
using System;

namespace brataVik.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MaxLengthLarge : MaxLengthAttribute
    {
        public MaxLengthLarge() : this(1000) { }

        public MaxLengthLarge(int length) : base(length)
        {

        }
    }
}
