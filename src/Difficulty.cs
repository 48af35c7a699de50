/// <summary>
/// Facil is the base speed and odds; Dificil is faster, with more items and no empty waves.
/// </summary>
public enum Difficulty
{
    Facil,
    Dificil
}
