// NoDebug, Off and Normal are one state, "no debug mode", so they share a value.
public enum DebugQuestionMode
{
	NoDebug = 0,
	Off = 0,
	Normal = 0,
	AllQuestions,
	AllQuestionsPlusAlternatives,
	OneQuestion
}
