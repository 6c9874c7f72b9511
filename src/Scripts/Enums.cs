/// <summary>
/// Names two teams, four armies in two spellings, and ten ranks.
/// </summary>
public enum Teams { TEAM_A, TEAM_B }

public enum CharacterTypes { Orcs, Knights, Skeletons, Goblins }

public enum Rank { One, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten }

public enum Army { ORCS, KNIGHTS, SKELETONS, GOBLINS }
