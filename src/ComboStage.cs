namespace ColonialDefense
{
    /// <summary>
    /// One step of a kill combo. A struct, so Combo.GetComboStage can override the gems of its copy
    /// without touching the shared stage list.
    /// </summary>
    public struct ComboStage
    {
        public int Kills { get; set; }
        public int Points { get; set; }
        public int Gems { get; set; }
    }
}
