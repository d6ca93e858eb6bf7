/// <summary>
/// Its clear hook returns each tracked GameObject through PoolContainer.ReleaseToPrefabPools.
/// </summary>
public class EnemyContainer : EnemyContainerBase<EnemyController>
{
    protected override void OnDisableImplements(EnemyController script)
    {
        PoolContainer.ReleaseToPrefabPools(script.gameObject);
    }
}
