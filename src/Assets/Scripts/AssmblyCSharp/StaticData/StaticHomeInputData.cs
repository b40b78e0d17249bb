public static class StaticHomeInputData
{
    /// <summary>
    /// A static flag whose value lasts for the whole program, not one scene.
    /// </summary>
    public static bool isAdventure { get; set; }
}
