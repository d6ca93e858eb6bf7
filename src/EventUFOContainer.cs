/// <summary>
/// Its clear hook returns each tracked UFO GameObject through PoolContainer.ReleaseToPrefabPools.
/// </summary>
public class EventUFOContainer : EnemyContainerBase<EventUFOBaseController>
{
    protected override void OnDisableImplements(EventUFOBaseController script)
    {
        PoolContainer.ReleaseToPrefabPools(script.gameObject);
    }
}
