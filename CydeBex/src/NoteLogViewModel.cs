/*
 * Note log editor with no behaviour beyond BaseLogViewModel, which receives all its arguments.
 */
using PoolMath.Data;
using System;

namespace CydeBex
{
	public class NoteLogViewModel : BaseLogViewModel<NoteLog>
	{
		public NoteLogViewModel(NoteLog noteLog, bool fromShortcut = false, Action callback = null) : base(noteLog, fromShortcut, callback)
		{
		}
	}
}
