using System;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// Square matrix class
  /// </summary>
  public partial class SquareMatrix
  {
    /// <summary>
    /// Matrix elements
    /// </summary>
    protected double[,] val;

    /// <summary>A size by size matrix of the given type with every entry set to value.</summary>
    public SquareMatrix(int size, MatrixType type, double value)
    {
      Size = size;
      Type = type;
      val = new double[size, size];
      for (int i = 0; i < size; i++)
        for (int j = 0; j < size; j++)
          val[i, j] = value;
    }
    #region Public Properties
    /// <summary>
    /// Order of the matrix
    /// </summary>
    public int Size { get; protected set; }
    /// <summary>
    /// The matrix type
    /// </summary>
    public MatrixType Type { get; protected set; }
    /// <summary>
    /// Indexer for matrix element
    /// </summary>
    /// <param name="i">Row (0-based)</param>
    /// <param name="j">Column (0-based)</param>
    /// <returns>Matrix element</returns>
    public double this[int i, int j]
    {
      get
      {
        return val[i, j];
      }
      set
      {
        val[i, j] = value;
        // Keeps a symmetric matrix symmetric by mirroring every off-diagonal write; code that must
        // set the two halves separately writes to val directly.
        if (Type == MatrixType.Symmetric && i != j)
          val[j, i] = value;
      }
    }
    /// <summary>
    /// Square matrix in 2D array form
    /// </summary>
    public double[,] Matrix
    {
      get
      {
        // Returns a fresh copy, so callers such as Transfer and InvertSymmetric can overwrite it
        // without touching val.
        double[,] m = new double[Size, Size];
        for (int i = 0; i < Size; i++)
        {
          for (int j = 0; j < Size; j++)
          {
            m[i, j] = val[i, j];
          }
        }
        return m;
      }
    }
    #endregion
    #region Matrix Operations
    /// <summary>
    /// Matrix-vector multiplication
    /// </summary>
    /// <param name="v">Vector</param>
    /// <returns>Product vector</returns>
    public Vector Multiply(Vector v)
    {
      // The vector may hold several stacked sub-vectors of length Size. For example, Size 3 and a
      // vector of 6 gives two sets, each multiplied on its own.
      if (v.Size % Size != 0)
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8884)");
      int nset = v.Size / Size;
      Vector result = new Vector(v.Size, 0);
      for (int k = 0; k < nset; k++)
      {
        int offset = k * Size;
        for (int i = 0; i < Size; i++)
        {
          // The result entry is cleared before accumulating, so the initial contents of the result
          // vector do not matter.
          result[offset + i] = 0.0;
          for (int j = 0; j < Size; j++)
          {
            result[offset + i] += val[i, j] * v[offset + j];
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Multiplication operator for vector.
    /// </summary>
    /// <param name="m">Square matrix</param>
    /// <param name="v">Vector</param>
    /// <returns>Product vector</returns>
    public static Vector operator *(SquareMatrix m, Vector v)
    {
      return m.Multiply(v);
    }
    /// <summary>
    /// Matrix-matrix multiplication
    /// </summary>
    /// <param name="m">Mating matrix</param>
    /// <returns>Product matrix</returns>
    public SquareMatrix Multiply(SquareMatrix m)
    {
      if (m.Size != Size)
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8888)");
      // The product keeps the Symmetric or Rotation type only when both operands share it; every
      // other pairing becomes General.
      MatrixType newtype = MatrixType.General;
      if (Type == m.Type && (Type == MatrixType.Symmetric || Type == MatrixType.Rotation))
        newtype = Type;
      SquareMatrix result = new SquareMatrix(Size, newtype, 0.0);
      for (int i = 0; i < Size; i++)
      {
        int j;
        for (j = 0; j < Size; j++)
        {
          result.val[i, j] = 0.0;
          for (int k = 0; k < Size; k++)
          {
            result.val[i, j] += val[i, k] * m.val[k, j];
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Multiplication operator for matrix.
    /// </summary>
    /// <param name="m1">Multipicand matrix</param>
    /// <param name="m2">Multiplier matrix</param>
    /// <returns>Product matrix</returns>
    public static SquareMatrix operator *(SquareMatrix m1, SquareMatrix m2)
    {
      return m1.Multiply(m2);
    }
    /// <summary>
    /// Matrix transpose
    /// </summary>
    /// <returns>Transposed matrix</returns>
    public SquareMatrix Transpose()
    {
      int i, j;
      MatrixType newtype = MatrixType.General;
      // The transpose of a symmetric or rotation matrix keeps the same type, so Invert can return
      // it for a rotation.
      if (Type == MatrixType.Symmetric || Type == MatrixType.Rotation)
        newtype = Type;
      SquareMatrix result = new SquareMatrix(Size, newtype, 0.0);
      for (i = 0; i < Size; i++)
      {
        for (j = 0; j < Size; j++)
        {
          result.val[i, j] = val[j, i];
        }
      }
      return result;
    }
    #endregion
    #region Factory methods
    /// <summary>
    /// Creates a unit matrix of a specified order.
    /// </summary>
    /// <param name="size">Order</param>
    /// <returns>Unit matrix</returns>
    public static SquareMatrix Identity(int size)
    {
      // Only the diagonal is set here, because the constructor fills everything else with zero.
      SquareMatrix result = new SquareMatrix(size, MatrixType.Symmetric, 0.0);
      for (int i = 0; i < size; i++)
      {
        result.val[i, i] = 1;
      }
      return result;
    }
    /// <summary>
    /// Creates a rotation matrix in the 3D space by triad.
    /// </summary>
    /// <param name="xLoc">Local X axis</param>
    /// <param name="yLoc">Local Y axis</param>
    /// <param name="zLoc">Local Z axis</param>
    /// <returns>Rotation matrix</returns>
    public static SquareMatrix RotationMatrix(Vector xLoc, Vector yLoc, Vector zLoc)
    {
      if (xLoc.Size != 3 || yLoc.Size != 3 || zLoc.Size != 3)
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8892)");
      SquareMatrix result =
        new SquareMatrix(3, MatrixType.Rotation, 0.0);
      // The local axes become the columns, so R maps local components to global ones and R
      // transposed maps global to local.
      for (int i = 0; i < 3; i++)
      {
        result.val[i, 0] = xLoc[i];
        result.val[i, 1] = yLoc[i];
        result.val[i, 2] = zLoc[i];
      }
      return result;
    }
    /// <summary>
    /// Creates a transfer matrix
    /// </summary>
    /// <param name="dx">x-increment</param>
    /// <param name="dy">y-increment</param>
    /// <param name="dz">z-increment</param>
    /// <returns>Transfer matrix</returns>
    public static SquareMatrix TransferMatrix(double dx, double dy, double dz)
    {
      SquareMatrix result =
        new SquareMatrix(6, MatrixType.Transfer, 0.0);
      // The diagonal is the identity. The rows 0–2, columns 3–5 block holds the skew-symmetric
      // offset. For example, dx = 2 with dy = dz = 0 gives val[1,5] = 2 and val[2,4] = -2.
      for (int i = 0; i < 6; i++)
      {
        result.val[i, i] = 1;
      }
      result.val[0, 4] = dz;
      result.val[0, 5] = -dy;
      result.val[1, 3] = -dz;
      result.val[1, 5] = dx;
      result.val[2, 3] = dy;
      result.val[2, 4] = -dx;
      return result;
    }
    /// <summary>
    /// Creates a transfer matrix.
    /// </summary>
    /// <param name="length">x-increment</param>
    /// <returns>Transfer matrix</returns>
    public static SquareMatrix TransferMatrix(double length)
    {
      // A single length is a move along the local x axis only.
      return TransferMatrix(length, 0, 0);
    }
    /// <summary>
    /// Creates a transfer matrix.
    /// </summary>
    /// <param name="dl">Increment vector</param>
    /// <returns>Transfer matrix</returns>
    public static SquareMatrix TransferMatrix(Vector dl)
    {
      // Only the first three components of dl are read.
      return TransferMatrix(dl[0], dl[1], dl[2]);
    }
    #endregion
    /// <summary>
    /// Inverts a transfer matrix
    /// </summary>
    /// <returns>Inverse transfer matrix</returns>
    SquareMatrix InvertTransfer()
    {
      SquareMatrix result =
        new SquareMatrix(6, MatrixType.Transfer, 0.0);
      // The inverse keeps the identity diagonal and negates the offset block.
      for (int i = 0; i < 6; i++)
      {
        result.val[i, i] = 1;
      }
      result.val[0, 4] = -val[0, 4];
      result.val[0, 5] = -val[0, 5];
      result.val[1, 3] = -val[1, 3];
      result.val[1, 5] = -val[1, 5];
      result.val[2, 3] = -val[2, 3];
      result.val[2, 4] = -val[2, 4];
      return result;
    }
    #region Global/Local methods
    /// <summary>
    /// Multiplication operator for local transfer vector
    /// </summary>
    /// <param name="v">Global vector</param>
    /// <returns>Transferred local vector</returns>
    public Vector TrProduct(Vector v)
    {
      // Only the 6-element, Transfer-type case is accepted. Rows 0–2 pass through unchanged, and
      // rows 3–5 gain the offset terms. For example, with dx = 2 and v = (0,1,0,0,0,0), result[5]
      // becomes 2.
      if (Type != MatrixType.Transfer || v.Size != 6)
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8892)");
      Vector result = new Vector(v);
      result[3] += val[1, 3] * v[1] + val[2, 3] * v[2];
      result[4] += val[0, 4] * v[0] + val[2, 4] * v[2];
      result[5] += val[0, 5] * v[0] + val[1, 5] * v[1];
      return result;
    }
    /// <summary>
    /// Minus multiplication operator for local transfer vector
    /// </summary>
    /// <param name="v">Global vector</param>
    /// <returns>Local vector</returns>
    public Vector NTrProduct(Vector v)
    {
      Vector result = TrProduct(v);
      // Same as TrProduct but with every component's sign flipped, including the pass-through rows
      // 0–2.
      result.Negate();
      return result;
    }
    /// <summary>
    /// Conversion into local variance matrix
    /// </summary>
    /// <param name="R">Rotation matrix</param>
    /// <returns>Local variance matrix</returns>
    public SquareMatrix RotateToLocal(SquareMatrix R)
    {
      double[,] xform;
      // The matrix must be a 6×6 symmetric variance matrix and R a 3×3 rotation. The same R is
      // used on the translational and rotational 3×3 blocks.
      if (Type != MatrixType.Symmetric || Size != 6 || R.Type != MatrixType.Rotation)
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8892)");
      xform = new double[6, 6];
      // First pass: xform = blockdiag(R)ᵀ · V. Rows 0–2 need all six columns. Rows 3–5 are built
      // in two halves, columns 0–2 and columns 3–5.
      for (int i = 0; i < 3; i++)
      {
        for (int j = 0; j < 6; j++)
        {
          xform[i, j] = 0.0;
          for (int k = 0; k < 3; k++)
          {
            xform[i, j] += R.val[k, i] * val[k, j];
          }
        }
        for (int j = 0; j < 3; j++)
        {
          xform[i + 3, j] = 0.0;
          for (int k = 0; k < 3; k++)
          {
            xform[i + 3, j] += R.val[k, i] * val[k + 3, j];
          }
        }
        for (int j = 3; j < 6; j++)
        {
          xform[i + 3, j] = 0.0;
          for (int k = 3; k < 6; k++)
          {
            xform[i + 3, j] += R.val[k - 3, i] * val[k, j];
          }
        }
      }
      // Second pass multiplies by blockdiag(R) on the right. Only the lower triangle (j ≤ i) is
      // computed, because the result is symmetric.
      SquareMatrix result = new SquareMatrix(6, MatrixType.Symmetric, 0.0);
      for (int i = 0; i < 6; i++)
      {
        for (int j = 0; j <= i; j++)
        {
          if (j < 3)
          {
            for (int k = 0; k < 3; k++)
            {
              result.val[i, j] += xform[i, k] * R.val[k, j];
            }
          }
          else
          {
            for (int k = 0; k < 3; k++)
            {
              result.val[i, j] += xform[i, k + 3] * R.val[k, j - 3];
            }
          }
        }
      }
      // The computed lower triangle is copied into the upper one, since val is written directly
      // and the indexer's mirroring is bypassed.
      for (int k = 0; k < 6; k++)
      {
        for (int l = k + 1; l < 6; l++)
        {
          result.val[k, l] = result.val[l, k];
        }
      }
      return result;
    }
    /// <summary>
    /// Conversion into global variance matrix
    /// </summary>
    /// <param name="R">Rotation matrix</param>
    /// <returns>Global variance matrix</returns>
    public SquareMatrix RotateToGlobal(SquareMatrix R)
    {
      if (Type != MatrixType.Symmetric || Size != 6 || R.Type != MatrixType.Rotation)
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8892)");
      double[,] xform = new double[6, 6];
      // Same as RotateToLocal, but R is applied untransposed. This gives blockdiag(R) · V ·
      // blockdiag(R)ᵀ, taking local components back to global.
      for (int i = 0; i < 3; i++)
      {
        for (int j = 0; j < 6; j++)
        {
          xform[i, j] = 0.0;
          for (int k = 0; k < 3; k++)
          {
            xform[i, j] += R.val[i, k] * val[k, j];
          }
        }
        for (int j = 0; j < 3; j++)
        {
          xform[i + 3, j] = 0.0;
          for (int k = 0; k < 3; k++)
          {
            xform[i + 3, j] += R.val[i, k] * val[k + 3, j];
          }
        }
        for (int j = 3; j < 6; j++)
        {
          xform[i + 3, j] = 0.0;
          for (int k = 3; k < 6; k++)
          {
            xform[i + 3, j] += R.val[i, k - 3] * val[k, j];
          }
        }
      }
      // As in RotateToLocal, only the lower triangle is accumulated and then mirrored below.
      SquareMatrix result = new SquareMatrix(6, MatrixType.Symmetric, 0.0);
      for (int i = 0; i < 6; i++)
      {
        for (int j = 0; j <= i; j++)
        {
          if (j < 3)
          {
            for (int k = 0; k < 3; k++)
            {
              result.val[i, j] += xform[i, k] * R.val[j, k];
            }
          }
          else
          {
            for (int k = 0; k < 3; k++)
            {
              result.val[i, j] += xform[i, k + 3] * R.val[j - 3, k];
            }
          }
        }
      }
      for (int k = 0; k < 6; k++)
      {
        for (int l = k + 1; l < 6; l++)
        {
          result.val[k, l] = result.val[l, k];
        }
      }
      return result;
    }
    /// <summary>
    /// Conversion into transferred variance matrix
    /// </summary>
    /// <param name="T">Transfer matrix</param>
    /// <returns>Transferred variance matrix</returns>
    public SquareMatrix Transfer(SquareMatrix T)
    {
      double[,] xform;
      // The matrix must be a 6×6 symmetric variance matrix and T must be of Transfer type.
      if (Type != MatrixType.Symmetric || Size != 6 || T.Type != MatrixType.Transfer)
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8892)");
      // xform starts as a copy of V, so the loop below only adds the offset-block contribution to
      // rows 0–2.
      xform = Matrix;
      for (int i = 0; i < 3; i++)
      {
        for (int j = 0; j < 6; j++)
        {
          for (int k = 0; k < 3; k++)
          {
            xform[i, j] += T.val[i, k + 3] * val[k + 3, j];
          }
        }
      }
      // Only the lower triangle is built. The columns j ≥ 3 take xform unchanged.
      SquareMatrix result = new SquareMatrix(6, MatrixType.Symmetric, 0.0);
      for (int i = 0; i < 6; i++)
      {
        for (int j = 0; j <= i; j++)
        {
          result.val[i, j] = xform[i, j];
          if (j < 3)
          {
            for (int k = 0; k < 3; k++)
            {
              result.val[i, j] += xform[i, k + 3] * T.val[j, k + 3];
            }
          }
        }
      }
      // The lower triangle is mirrored into the upper half, because val is written directly.
      for (int j = 0; j < 6; j++)
      {
        for (int k = j + 1; k < 6; k++)
        {
          result.val[j, k] = result.val[k, j];
        }
      }
      return result;
    }
    #endregion
    #region Inversion
    /// <summary>
    /// Inverts a symmetric positive definite matrix by Cholesky decomposition
    /// </summary>
    /// <returns>Inverse matrix, or null if the matrix is not positive definite</returns>
    SquareMatrix InvertSymmetric()
    {
      SquareMatrix cov;
      double[,] u;
      int i, ip, j, k, n;
      double sum;
      double[] fiw;
      double[] col;
      // This is a Cholesky factorisation A = L·Lᵀ done in a copy. The strict lower part of L is
      // stored below u's diagonal and L's diagonal in fiw. The upper part of u still holds the
      // original A, which the loop reads as u[i,j].
      u = Matrix;
      fiw = new double[Size];
      for (i = 0; i < Size; i++)
      {
        for (j = i; j < Size; j++)
        {
          sum = u[i, j];
          for (ip = i - 1; ip >= 0; ip--)
          {
            sum -= u[i, ip] * u[j, ip];
          }
          if (i == j)
          {
            // A zero or negative pivot means the matrix is not positive definite, and null is
            // returned. For example, a zero on the diagonal of the first row stops here at i = 0.
            if (sum <= 0.0)
              return null;
            fiw[i] = System.Math.Sqrt(sum);
          }
          else
          {
            u[j, i] = sum / fiw[i];
          }
        }
      }
      cov = new SquareMatrix(Size, MatrixType.Symmetric, 0.0);
      col = new double[Size];
      // Each column j of the inverse is solved from L·y = e_j by forward substitution, then Lᵀ·x =
      // y by back substitution.
      for (j = 0; j < Size; j++)
      {
        for (k = 0; k < Size; k++)
        {
          sum = (k == j) ? 1.0 : 0.0;
          for (ip = k - 1; ip >= 0; ip--)
          {
            sum -= u[k, ip] * col[ip];
          }
          col[k] = sum / fiw[k];
        }
        // Only rows n ≥ j are solved and stored. The indexer mirrors each entry, so cov[n,j] also
        // fills cov[j,n] and the upper half needs no separate pass.
        for (n = Size - 1; n >= j; n--)
        {
          sum = col[n];
          for (ip = n + 1; ip < Size; ip++)
          {
            sum -= u[ip, n] * col[ip];
          }
          col[n] = sum / fiw[n];
          cov[n, j] = col[n];
        }
      }
      return cov;
    }
    #endregion
    /// <summary>
    /// Inverse matrix
    /// </summary>
    /// <returns>Inverse matrix</returns>
    public SquareMatrix Invert()
    {
      // A rotation matrix is orthonormal, so its inverse is its transpose. General matrices have
      // no inversion path and throw.
      if (Type == MatrixType.Rotation)
        return Transpose();
      else if (Type == MatrixType.Transfer)
        return InvertTransfer();
      else if (Type == MatrixType.Symmetric)
        return InvertSymmetric();
      else
        throw new Exception("Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8896)");
    }
  }
}
