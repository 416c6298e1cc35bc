namespace Ixdalin.MapView.Api.Configuration
{
    /// <summary>
    /// When you add or update values in this enum, please also adjust the conversions in
    /// <see cref="Ixdalin.MapView.Api.Controllers.CommandsController"/>.
    /// </summary>
    internal enum CommandPermission
    {
        /// <summary>
        /// None is the default value of the enum.
        /// </summary>
        None,
        Door,
        Reader,
        Controller,
        System,
        SpecialDoor,
        DipDop,
        IntrusionControl,
    }
}
