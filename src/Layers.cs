/// <summary>
/// Unity layer numbers for scenery and for each side's entities and projectiles, with matching
/// bitmasks made by shifting 1 by the layer, so BadEntityMask is 1 &lt;&lt; 11 = 2048.
/// </summary>
public enum Layers {
    Scenery                     = 8,
    GoodEntity                  = 9,
    GoodProjectile              = 10,
    BadEntity                   = 11,
    BadProjectile               = 12,

    SceneryMask                 = 1 << Scenery,
    GoodEntityMask              = 1 << GoodEntity,
    GoodProjectileMask          = 1 << GoodProjectile,
    BadEntityMask               = 1 << BadEntity,
    BadProjectileMask           = 1 << BadProjectile,
}
