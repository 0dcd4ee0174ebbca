using System;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class Vector
    {
        // This class implements an n-dimensional vector
        public int Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set;
        }
        /// <summary>
        /// Every loop in this class runs to Size, so val is expected to hold at least Size entries.
        /// </summary>
        protected double[] val;     // coordinate values

        /// <summary>A vector of the given size with every coordinate set to value.</summary>
        public Vector(int size, double value)
        {
            Size = size;
            val = new double[size];
            for (int i = 0; i < size; i++)
                val[i] = value;
        }

        /// <summary>A copy of the given vector.</summary>
        public Vector(Vector v)
        {
            Size = v.Size;
            val = (double[])v.val.Clone();
        }

        #region Getters-Setters
        /// <summary>
        /// The index is not checked against Size here. Only the bounds of val limit it.
        /// </summary>
        public double this[int i]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val[i]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val[i] = value; }
        }

        // Special getters & setters to work as an oriented point

        public double X
        {
            // X, Y and Z index val directly, so they need at least one, two and three entries
            // respectively.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val[0]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val[0] = value; }
        }

        public double Y
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val[1]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val[1] = value; }
        }

        public double Z
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val[2]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val[2] = value; }
        }

        /// <summary>
        /// XX, YY and ZZ address indices 3 to 5. They only work when val holds at least six
        /// entries, for example a position plus an orientation.
        /// </summary>
        public double XX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val[3]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val[3] = value; }
        }

        public double YY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val[4]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val[4] = value; }
        }

        public double ZZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val[5]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val[5] = value; }
        }
        #endregion

        #region Methods
        /// METHODS
        /// <summary>
        /// Turns the vector into its negative.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Negate()
        {
            // Works in place. The unary minus operator relies on this after making its own vector.
            for (int i = 0; i < Size; ++i)			// Sets a each component into its negative
                val[i] = -val[i];
        }
        /// <summary>
        /// Adds a new vector to the current one.
        /// </summary>
        /// <param name="v">The vector to be added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(Vector v)
        {
            // v may be shorter than this vector. Only the first v.Size components change and the
            // rest stay as they were. A longer v throws.
            if (v.Size > Size)
                throw new Exception(AnnotationInterpreter.HiddenString(8876));
            else
                for (int i = 0; i < v.Size; ++i)
                    val[i] = val[i] + v[i];			 // Adds the components of vector v with the 
                                                 // corresponding components of the current one
        }
        /// <summary>
        /// Substracts a vector from the current one.
        /// </summary>
        /// <param name="v">The vector to be substracted</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Substract(Vector v)
        {
            // Follows the same size rule as Add. A shorter v changes only the leading components,
            // and a longer one throws.
            if (v.Size > Size)
                throw new Exception(AnnotationInterpreter.HiddenString(8876));
            else
                for (int i = 0; i < v.Size; ++i)
                    val[i] = val[i] - v.val[i];		// Substracts the components of vector v 
            // from the corresponding components of 
            // the current one
        }
        /// <summary>
        ///  Multiplies the current vector with another 
        ///  one and returns the resulting vector.
        /// </summary>
        /// <param name="v">The vector to be multiplied with.</param>
        /// <returns> The result of the multiplication of the current vector with v.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double Product(Vector v)
        {
            double res = 0;							// Initializes the result with zero and
            // The dot product needs both vectors to have exactly the same size. Any mismatch
            // throws, including a shorter v.
            if (v.Size != Size)                     // then test if vector v and the current one are compatible
                throw new Exception(AnnotationInterpreter.HiddenString(8876));
            else
                for (int i = 0; i < Size; ++i)		// If compatible, for every pair of components, multiplies 
                    res += val[i] * v.val[i];		// them and accumulates the product
            return res;								// Returns the result of the multiplication
        }
        /// <summary>
        /// Multiplies the current vector with a given value.
        /// </summary>
        /// <param name="x">The value to be multiplied with.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Product(double x)
        {
            // Scales in place. Multiplying by 0 zeroes the vector, and the operators below use
            // this after building a new vector.
            for (int i = 0; i < Size; ++i)	// Multiplies component i of the vector with 
                val[i] *= x;			    // value x an accumulates the product
        }
        /// <summary>
        /// Divides the current vector into a given value.
        /// </summary>
        /// <param name="x">The value to be divided with.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Divide(double x)
        {
            // Dividing by 0 follows IEEE rules: nonzero components become infinities and zero
            // components become NaN. No exception is thrown.
            for (int i = 0; i < Size; ++i)	// Divides each component i of the vector with 
                val[i] /= x;			    // value x 
        }
        /// <summary>
        /// Calculates the length of the vector.
        /// </summary>
        /// <returns> The length of the vector.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double Length()
        {
            double tmp = 0;
            // This is the Euclidean norm. For example, (3,4) gives sqrt(9+16) = 5.
            for (int i = 0; i < Size; ++i)          // Iterates among the components, squares 
                tmp += val[i] * val[i];             // them, accumulates their squares and computes 
            return Math.Sqrt(tmp);                  // the square root of that sum
        }
        /// <summary>
        ///  Normalizes the vector to have unitary length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Normalize()
        {
            // The length is taken once, before the loop. Recomputing it inside the loop would use
            // a partly divided vector. A zero vector gives 0/0, so every component becomes NaN.
            double l = Length();
            for (int i = 0; i < Size; ++i)      // Divides each component between 
                val[i] /= l;			        // the vector length
        }
        /// <summary>
        /// Compares the vector with a given one.
        /// </summary>
        /// <param name="v">The vector to which to compare with.</param>
        /// <param name="tol">
        /// An optional parameter including the tolerance about which 
        /// the vectors will be considered to be the same.
        /// </param>
        /// <returns>
        /// True if the vector is equal to the one given; false otherwise.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(Vector v, double tol = 0)
        {
            // Sizes must match exactly, otherwise this throws instead of returning false.
            if (v.Size != Size)            // Checks the vectors coordinates
                throw new Exception(AnnotationInterpreter.HiddenString(8876));
            else
                for (int i = 0; i < Size; ++i) // Iterates among their coordinates and, if
                                               // they are different, ouputs false as a result
                    if (Math.Abs(val[i] - v.val[i]) > tol)
                        return false;			//The vectors are different
            return true;							//Vectors are considered to be the same
        }
        /// <summary>
        /// Compares the vector with a value
        /// </summary>
        /// <param name="x">The value to be compared with.</param>
        /// <param name="tol">
        /// An optional parameter including the tolerance about which 
        /// the vectors will be considered to be the same.
        /// </param>
        /// <returns>
        /// True if all the vector coordinates are equal to the value; false otherwise.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(double x, double tol = 0)
        {
            // With Size 0 the loop never runs, so any x is reported as equal.
            for (int i = 0; i < Size; ++i)        // Iterates among the vector coodinates 
                if (Math.Abs(val[i] - x) > tol)  // and compares them with the given value
                    return false;                  // If any of them differs, returns false
            // Reached only when every component lies within tol of x.
            return true;                           // Otherwise, returns true
        }
        /// <summary>
        /// Computes the cross product of the current vector with a given 
        /// one, resulting in a vector which is normal to the plane defined
        /// by the two. Applies only to 3D vectors.
        /// </summary>
        /// <param name="v">The vector with which to calculate the cross product.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cross(Vector v)
        {
            // Both vectors must be 3D because the formula below reads only X, Y and Z. Any other
            // size throws, even a larger vector whose first three components would be usable.
            if (Size != 3)                      // Checks if the current is a 3D
                throw new Exception(AnnotationInterpreter.HiddenString(8880));
            else
            if (v.Size != 3)                   // ... and if vector v is a 3D as well
                throw new Exception(AnnotationInterpreter.HiddenString(8880));
            else
            {										// Computes the cross product and stores it
                // All three results are computed into locals before any component is written.
                // Assigning X first would corrupt the X used in y and z. For example, (1,0,0)
                // crossed with (0,1,0) gives (0,0,1).
                double x = Y * v.Z - Z * v.Y,		// as a new 3D vector.
                     y = Z * v.X - X * v.Z,
                     z = X * v.Y - Y * v.X;

                X = x;								// Assigns the result to the new vector
                Y = y;
                Z = z;
            }
        }
        /// <summary>
        /// Computes the projection of the current vector with a given vector.
        /// 
        ///   p       pu+
        ///   ^_______^
        ///   | \     |
        ///   |  \    |   <u|p>
        /// u |   \   |
        ///   | q  \  |
        ///  _v_____\_v_
        ///              q
        /// </summary>
        /// <param name="v">
        /// The vector on which to project the current one.
        /// </param>
        /// <returns>
        /// The projection of the current vector on v.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector ProjectOn(Vector v)
        {
            // r is normalized and then scaled by the dot product of this vector with the unit r.
            // That gives the component of this vector along v. For example, this=(3,4) projected
            // on v=(2,0): r=(1,0), the dot product is 3, and the result is (3,0).
            Vector r = new Vector(v);      // Process begins by creating a new vector r as a copy of v
            r.Normalize();                 // Normalizes the new vector
            // The sizes of this vector and v must match, or the dot product throws. A zero-length
            // v makes Normalize produce NaN components, so the result is NaN as well.
            r.Product(this * r);           // computes the result of the product of the current vector with r by using 
                                           // product functions defined above

            return r;                    // Returns the result 
        }
        /// <summary>
        /// Calcuates the angle in rad between both vectors.
        /// </summary>
        /// <param name="v2">
        /// The vector to which measure the angle.
        /// </param>
        /// <returns>
        /// The angle between both vectors.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double Angle(Vector v2)
        {
            double disp2Mag = 0;	// Initializes the magnitude of the vector to be compared with to 0

            double dispMag = Length();	// Initializes the magnitude of the current vector
            disp2Mag = v2.Length();	// Calculates the magnitude of vector v2	

            // Returns 0 when either vector has zero length. This keeps the cosine below from
            // dividing by zero.
            if (dispMag == 0)				// If magnitude is 0 then there is no angle
                return 0;

            if (disp2Mag == 0)				// If magnitude is 0 then there is no angle
                return 0;

            // Divides the dot product by both lengths to get the cosine, so the result lies in
            // radians between 0 and pi. For example, (1,0) and (0,1) give acos(0) = pi/2.
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, this * v2 / dispMag / disp2Mag)));	// Calculates the angle by using arc-cosinus formula.
        }
        #endregion

        #region Operators
        /// <summary>
        /// Negate works in place, so this operator applies it to a new vector built from a.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector operator -(Vector a)
        {
            Vector tmp = new Vector(a);	// Creates a vector to return with the same components as the current one.
            tmp.Negate();				// Changes the components
            return tmp;					// Returns the otuput
        }
        /// <summary>
        ///  Adds two vectors.
        /// </summary>
        /// <param name="a">First vector.</param>
        /// <param name="b">Second vector.</param>
        /// <returns>A vector resulting from the sum of a and b.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector operator +(Vector a, Vector b)
        {
            // The sum follows Add's size rule: b may be shorter than a, but not longer.
            Vector tmp = new Vector(a);	// Initializes an output with the components.
            tmp.Add(b);
            return tmp;	// Returns the output
        }
        /// <summary>
        ///  Substracts two vectors.
        /// </summary>
        /// <param name="a">First vector.</param>
        /// <param name="b">Second vector.</param>
        /// <returns>A vector resulting from the difference between a and b(a-b).</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector operator -(Vector a, Vector b)
        {
            // The difference follows Substract's size rule: b may be shorter than a, but not
            // longer.
            Vector tmp = new Vector(a);	// Initializes an output with the coordinates.
            tmp.Substract(b);  			// Performs the substraction.
            return tmp;	// Returns the output.
        }
        /// <summary>
        ///  Multiplies two vectors.
        /// </summary>
        /// <param name="a">First vector.</param>
        /// <param name="b">Second vector.</param>
        /// <returns>The scalar product of a and b.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double operator *(Vector a, Vector b)
        {
            // Returns a scalar, not a vector, and throws when the sizes differ.
            return a.Product(b);
        }
        /// <summary>
        /// Computes the cross product of two given vectors.
        /// </summary>
        /// <param name="a">First vector.</param>
        /// <param name="b">Second vector.</param>
        /// <returns>The cross product of the two given vectors.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector operator ^(Vector a, Vector b)
        {
            // Unlike Cross, this operator only reads a and b, and it builds its result in a
            // separate 3D vector.
            if (a.Size != 3 || b.Size != 3)
                throw new Exception(AnnotationInterpreter.HiddenString(8880));
            else
                return new Vector(3, 0)		// Creates a 3D vector result from the product
                    {
                        X = a.Y * b.Z - a.Z * b.Y,	// of two 
                        Y = a.Z * b.X - a.X * b.Z,
                        Z = a.X * b.Y - a.Y * b.X
                    };
        }
        /// <summary>
        ///  Multiplies a vector with a value.
        /// </summary>
        /// <param name="a">A vector.</param>
        /// <param name="x">A value.</param>
        /// <returns>A vector resulting from the product of vector a times x.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector operator *(Vector a, double x)
        {
            // Scales a new vector built from a, so a itself is left to the constructor's handling.
            Vector tmp = new Vector(a);	// Initializes an output with the coordinates.
            tmp.Product(x);				// Performs the product with x.
            return tmp;	// Returns the output.
        }
        /// <summary>
        ///  Multiplies a vector with a value.
        /// </summary>
        /// <param name="x">A value.</param>
        /// <param name="a">A vector.</param>
        /// <returns>A vector resulting from the product of vector a times x.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector operator *(double x, Vector a)
        {
            // Gives the same result as a * x, so scaling can be written in either order.
            Vector tmp = new Vector(a);		// Initializes an output with the coordinates.
            tmp.Product(x);					// Performs the product with x.
            return tmp;	// Returns the output.
        }
        /// <summary>
        ///  Divides a vector by a value.
        /// </summary>
        /// <param name="a">A vector.</param>
        /// <param name="x">A value.</param>
        /// <returns>A vector resulting from the division of vector a divided x.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector operator /(Vector a, double x)
        {
            // Division by 0 gives infinities or NaN rather than an exception, as in Divide.
            Vector tmp = new Vector(a);	// Initializes an output with the coordinates.
            tmp.Divide(x);				// Performs the division by x.
            return tmp;	// Returns the output.
        }
        #endregion
    }
}
