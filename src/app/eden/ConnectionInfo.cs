/*
 * Holds a connection target name, an ODBC flag, a driver and a map of connection parameters, with
 * value equality based only on the target name and the parameter map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jp.torlatix.sql;

namespace jp.torlatix.app.eden
{
    public class ConnectionInfo
    {
        public string ConnectFor { get; set; }

        public bool isODBC { get; set; }

        public Driver Driver { get; set; }
        public IDictionary<string, string> ParameterMap { get; set; }

        public ConnectionInfo()
        {
            this.ConnectFor = "";
            this.ParameterMap = new Dictionary<string, string>();
        }
        public ConnectionInfo(string ConnectFor) : this()
        {
            this.ConnectFor = ConnectFor;
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if ( !(obj is ConnectionInfo))
            {
                return false;
            }
            var other = (ConnectionInfo)obj;

            // Equal counts plus an empty set difference mean every key/value pair here also
            // appears in the other map; Driver and isODBC take no part in equality.
            if ( this.ConnectFor == other.ConnectFor && this.ParameterMap.Count == other.ParameterMap.Count && !this.ParameterMap.Except( other.ParameterMap).Any())
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Objects that are equal share ConnectFor and map size, so they get the same hash.
            return (ConnectFor).GetHashCode() + (ParameterMap).Count;
        }
    }
}
