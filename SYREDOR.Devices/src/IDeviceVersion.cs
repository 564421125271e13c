/*
 * Contract exposing a set of form types and a list of version strings.
 */
using System;
using System.Collections.Generic;

namespace SYREDOR.Devices
{
    public interface IDeviceVersion
    {
        Type[] Forms { get; }
        List<string> Versions { get; }
    }
}
