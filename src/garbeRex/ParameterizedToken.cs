/*
 * Turns a parameter dictionary into key=value pairs joined by '&', and then into bytes using the
 * chosen encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace garbeRex
{
    public class ParameterizedToken
    {
        public Dictionary<string, string> Parameters { get; set; }
        public Encoding EncodingType { get; set; }
        public override string ToString()
        {
            // Keys and values are inserted as they are. For example, {a:1, b:2} gives "a=1&b=2",
            // and an empty dictionary gives "".
            return Parameters.Aggregate("", (current, kvp) => current + (kvp.Key + "=" + kvp.Value + "&")).TrimEnd('&');
        }

        public byte[] ToByteArray()
        {
            return EncodingType.GetBytes(ToString());
        }
    }
}
