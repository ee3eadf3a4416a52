/// <summary>
/// Integer values 0 to 3 naming ASiC extraction modes: extract and iterate, each with an extended
/// form.
/// </summary>
[ sbx200jk("ASiCExtractionMode") ]
public class sbx200kp {
    public const int SB_ASICEM_EXTRACT      = 0;
    public const int SB_ASICEM_EXTRACT_EX   = 1;
    public const int SB_ASICEM_ITERATE      = 2;
    public const int SB_ASICEM_ITERATE_EX   = 3;
}
