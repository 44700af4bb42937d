/*
 * A preset SQLite MaxLength for properties: 50 by default, or any given length.
 */
using SQLite;
using System;

namespace brataVik.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class MaxLengthSmall : MaxLengthAttribute
    {
        public MaxLengthSmall() : this(50) { }
        public MaxLengthSmall(int length) : base(length)
        {

        }
    }
}
