// The material of a surface, picking the footstep sound a cat makes on it
public enum SurfaceMaterialType
{
    None,
    Carpet,
    Fabric,
    Wood
}
