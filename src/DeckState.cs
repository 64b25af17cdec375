/// <summary>
/// Five deck states with fixed values 0 to 4, including two dragging states.
/// </summary>
public enum DeckState
{ 
  SetSelectedCard = 0,
  CheckSelectedCard = 1,
  InUseSelectedCard = 2,
  DraggingSelectedCard = 3,
  DraggingBeingUsedCard = 4
}
