/// <summary>
/// Twelve card kinds numbered 1 to 12, so the default value 0 names no card.
/// </summary>
public enum CardID
{
  Goblin = 1,
  Golem = 2,
  Dragon = 3,
  Druid = 4,
  Magician = 5,
  GoblinTeam = 6,
  Giant = 7,
  Yeti = 8,
  Catapult = 9,
  Poison = 10,
  Arrows = 11,
  FireBall = 12
}
