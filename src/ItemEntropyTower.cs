/// <summary>
/// As ItemEnergyTower, driven by the entropy end pieces, with its own flag mainKeyActiveEntropy.
/// </summary>
public class ItemEntropyTower : ItemEnergyTower
{
    protected override string MainKeyLabel => "mainKeyActiveEntropy";
}
