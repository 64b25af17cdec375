/*
 * Unity PropertyAttribute that carries the Type passed to its constructor for the field it marks.
 */
using System;
using UnityEngine;

namespace EpicSim3
{
    public class BitMaskAttribute : PropertyAttribute
    {
        public Type propType;

        public BitMaskAttribute(Type aType)
        {
            propType = aType;
        }
    }
}
