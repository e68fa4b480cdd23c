/// <summary>
/// Enumerates tutorial animation choices: none, move, shoot and dash.
/// </summary>
public enum TutorialAnim { None, Move, Shoot, Dash }
