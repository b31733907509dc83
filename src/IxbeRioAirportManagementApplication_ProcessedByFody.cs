// Generated when processed by Fody.

#pragma warning disable 1591

#region IxbeRioAirportManagementApplication

class IxbeRioAirportManagementApplication_ProcessedByFody
    {
    #region FodyVersion

    // Fody version. Used to determine if the binary can be used with the current Fody.
    internal const string FodyVersion = "6.5.3.0";

    #endregion

    #region ConfigureAwait

    /// <summary>
    /// ConfigureAwait version. Used to determine if the binary can be used with the current ConfigureAwait.
    /// </summary>
    internal const string ConfigureAwait = "3.3.1.0";

    #endregion
    }

#endregion

#pragma warning restore 1591
