/*
 * Internal enum of JSON container kinds; None is 0 and the default.
 */
using System;

namespace Newtonsoft.Json
{
    enum JsonContainerType
    {
        None,
        Object,
        Array,
        Constructor
    }
}
