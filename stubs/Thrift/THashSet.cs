// Stand-in for the Apache Thrift runtime: the set type generated code uses for Thrift sets.
using System.Collections.Generic;

namespace Thrift.Collections
{
    public class THashSet<T> : HashSet<T>
    {
    }
}
