/// <summary>
/// On ClearEnemies, calls ClearGuide on every tracked script that is not null.
/// </summary>
public class MeteoSensorContainer : EnemyContainerBase<MeteoSensorController>
{
    protected override void OnDisableImplements(MeteoSensorController script)
    {
        script.ClearGuide();
    }
}
