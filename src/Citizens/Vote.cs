/*
 * One chat user's vote, holding the zero-based option index.
 */
using System;

namespace SoltaVex.Citizens;

[Serializable]
public class Vote
{
	public int UserId;

	public int VoteCast;
}
