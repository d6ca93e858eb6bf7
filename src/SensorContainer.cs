/// <summary>
/// On ClearEnemies, calls ClearNeedle on every tracked script that is not null.
/// </summary>
public class SensorContainer : EnemyContainerBase<SensorController>
{
    protected override void OnDisableImplements(SensorController script)
    {
        script.ClearNeedle();
    }
}
