/*
 * Marks a property with SQLite's MaxLength limit, 250 unless another length is passed.
 */
using SQLite;
using System;

namespace brataVik.Attributes
{

    [AttributeUsage(AttributeTargets.Property)]
    public class MaxLengthMedium : MaxLengthAttribute
    {

        public MaxLengthMedium() : this(250) { }

        public MaxLengthMedium(int length) : base(length)
        {

        }

    }
}
