namespace PoolMath
{
    /// <summary>
    /// Underlying numbers follow member order, so reordering changes them.
    /// </summary>
    public enum CalciumHardnessType
    {
        CalciumChloride,
        CalciumChlorideDihydrate
    }

    public enum BoratesType
    {
        Borax,
        BoricAcid,
        TetraboratePentahydrate,

        // Aliases for the two products that need acid to offset the pH rise
        Liquid = Borax,
        Two = TetraboratePentahydrate
    }
}
