/*
 * Attribute with no parameters or data; it only marks the element it is applied to.
 */
using System;

namespace WelviVio
{
    public class ObjectRegistAttribute : Attribute
    {
        public ObjectRegistAttribute()
        { }
    }
}
