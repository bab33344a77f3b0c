/// <summary>
/// Holds two compile-time flags: yymmddcheck_ignore is on and debug_log is off.
/// </summary>
public class Configure
{
    public const bool yymmddcheck_ignore = true;
    public const bool debug_log = false;
}
