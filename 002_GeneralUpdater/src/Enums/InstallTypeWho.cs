namespace GeneralUpdater.Enums;

/// <summary>
/// Aplikace, kterou updater aktualizuje.
/// </summary>
public enum InstallTypeWho
{
    Manager,
    CZMaker,
}
