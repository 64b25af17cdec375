/// <summary>
/// Two places a card can be held: SelectedCard (0) and BeingUsedCard (1).
/// </summary>
public enum CardIsInside
{
  SelectedCard,
  BeingUsedCard
}
