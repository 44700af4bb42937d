namespace brataVik.DTO.Hub
{
    /// <summary>
    /// Kind of site a target host is; the hub sends it by name. Training marks hosts for practice.
    /// </summary>
    public enum SiteType
    {
        PSC = 1,
        TC = 2,
        OPO = 3,
        Training = 4
    }
}
