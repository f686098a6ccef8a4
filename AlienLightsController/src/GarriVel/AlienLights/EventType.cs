namespace GarriVel.AlienLights
{
    /// <summary>
    /// What a visualization reacts to. The values are the Editor's visualization type numbers,
    /// which the theme stores in the Type column of its Visualization rows.
    /// </summary>
    public enum EventType
    {
        Default = 0,
        NewEmail = 1,
        StandBy = 2,
        Application = 3
    }
}
