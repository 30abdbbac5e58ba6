using System.Collections.Generic;
using Xunit;

public class CollectionsTests
{
	class Box { }

	// UIDraggableCircularPanel fills ChangeBuffers once and reads them again after Resize(0)/Resize(n);
	// UIBatchSprite reuses its pooled sprites after Clear.
	[Fact]
	public void StoredElementsSurviveResizeClearAndPoolReuse()
	{
		var a = new FixedArray<Box>(3, 3);
		a.Fill(0, 3, i => new Box());
		var first = a[0];
		var last = a[2];
		a.Resize(0);
		Assert.Equal(0, a.Count);
		a.Resize(3);
		Assert.Same(first, a[0]);
		Assert.Same(last, a[2]);
		a.Clear();
		a.Resize(3);
		Assert.Same(first, a[0]);

		int made = 0;
		var pool = new FixedPool<Box>(4, 2, p => { made++; return new Box(); });
		var x = pool.Alloc();
		var y = pool.Alloc();
		var z = pool.Alloc();
		Assert.Equal(3, made);
		Assert.Equal(3, pool.Count);
		pool.Clear();
		Assert.Equal(0, pool.Count);
		Assert.Same(x, pool.Alloc());
		Assert.Same(y, pool.Alloc());
		Assert.Same(z, pool.Alloc());
		Assert.Equal(3, made);
	}
}
