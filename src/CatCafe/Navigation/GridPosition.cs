namespace CatCafe.Navigation {
	/// <summary>
	/// Immutable integer cell on the movement grid.
	/// </summary>
	public struct GridPosition{
		public readonly int X;
		public readonly int Y;
		public static GridPosition Zero { get { return new GridPosition(0, 0); } }
		public GridPosition(int x, int y){
			X = x;
			Y = y;
		}

		public GridPosition AddDelta(int x, int y){
			return new GridPosition(X + x, Y + y);
		}

		public static readonly float Sqrt2 = 1.41421356f;

		public void GetDeltaXY(GridPosition target, out int dX, out int dY){
			dX = target.X - this.X;
			dY = target.Y - this.Y;
		}

		/// <summary>
		/// Octile distance: diagonal moves cover the shorter axis and straight moves cover the
		/// rest, e.g. dX=5, dY=2 gives 2*Sqrt2 + 3 ≈ 5.83.
		/// </summary>
		public float GetDeltaDist(GridPosition dest){
			float f;
			int dX = UnityEngine.Mathf.Abs(this.X - dest.X); //length of one cardinal side of the triangle
			int dY = UnityEngine.Mathf.Abs(this.Y - dest.Y); //length of other cardinal side of the triangle.

			//Diagonal steps cost Sqrt2, the remaining straight steps cost 1.
        	if (dX > dY) {
				f = Sqrt2*dY + (dX - dY);//distance if nx > ny
			}else{
				f = Sqrt2*dX + (dY - dX);//distance if ny >= nx
			}
			return f;
		}
		public override bool Equals(object obj){
			if (obj == null || this.GetType ( ) != obj.GetType ( )) {
				return false;
			}
			GridPosition vc = (GridPosition) obj;
			return (this.X == vc.X && this.Y == vc.Y);
		}

		// override object.GetHashCode
		public override int GetHashCode(){
			// XOR makes mirrored positions such as (1,2) and (2,1), and every (n,n), collide;
			// equality still separates them.
			return this.X ^ this.Y;
		}


		public override string ToString ( ){
			return string.Format ("({0},{1})", this.X , this.Y );
		}
	}

}
