/*
 * A mutable pair of integer x, y coordinates set by the constructor.
 */
namespace Pnt {
public class Point2D {
	public int x;
	public int y;

	public Point2D(int _x, int _y) {
		x = _x;
		y = _y;
	}
}
}
