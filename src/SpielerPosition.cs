/// <summary>
/// Player roles, named in German: forward, defense, goalkeeper, and coach.
/// </summary>
public enum SpielerPosition { STURM, VERTEIDIGUNG, TORHUETER, COACH };
