/*
 * Computes k values into d and the matching u and vt matrices from dsigma, z, the blocks u2 and
 * vt2, and the column counts in ctot. First it validates the sizes. Then it solves once per index
 * through secularSolver, rebuilds z from the solved vectors, normalizes and permutes the vectors
 * into q, and multiplies q into u and vt. Arrays are addressed as 1-based, column-major matrices
 * through base offsets, and the caller's arrays are overwritten. The parameterless constructor
 * builds all collaborators itself and shares one amz, one blh kernel and one qs reporter among
 * them.
 */
using System;

internal sealed class SolverState
{
    private amz rounding;
    private brc normCalculator;
    private agd vectorCopier;
    private us matrixMultiplier;
    private bof matrixCopier;
    private afh matrixScaler;
    private bio secularSolver;
    private qs errorReporter;

    public SolverState(amz rounding, brc normCalculator, agd vectorCopier, us matrixMultiplier, bof matrixCopier, afh matrixScaler, bio secularSolver, qs errorReporter)
    {
        this.rounding = rounding;
        this.normCalculator = normCalculator;
        this.vectorCopier = vectorCopier;
        this.matrixMultiplier = matrixMultiplier;
        this.matrixCopier = matrixCopier;
        this.matrixScaler = matrixScaler;
        this.secularSolver = secularSolver;
        this.errorReporter = errorReporter;
    }

    /// <summary>
    /// The multiplier and the scaler get the same qs instance that this class keeps as
    /// errorReporter, so all argument errors go to one reporter.
    /// </summary>
    public SolverState()
    {
        amz arithmetic = new amz();
        brc norms = new brc();
        agd copier = new agd();
        blh kernel = new blh();
        qs reporter = new qs();
        aeb auxiliary = new aeb();
        us multiplier = new us(kernel, reporter);
        bof blockCopier = new bof(kernel);
        cju firstStage = new cju(arithmetic);
        it secondStage = new it(arithmetic);
        asi thirdStage = new asi(arithmetic);
        chk stages = new chk(arithmetic, firstStage, secondStage, thirdStage);
        uk core = new uk(kernel, stages);
        afh scaler = new afh(kernel, core, reporter);
        bio secular = new bio(new cfu(core), auxiliary, core);
        rounding = arithmetic;
        normCalculator = norms;
        vectorCopier = copier;
        matrixMultiplier = multiplier;
        matrixCopier = blockCopier;
        matrixScaler = scaler;
        secularSolver = secular;
        errorReporter = reporter;
    }

    public void SolveBandedSystem(int nl, int nr, int sqre, int k, ref double[] d, int dOffset, ref double[] q, int qOffset, int ldq, ref double[] dsigma, int dsigmaOffset, ref double[] u, int uOffset, int ldu, double[] u2, int u2Offset, int ldu2, ref double[] vt, int vtOffset, int ldvt, ref double[] vt2, int vt2Offset, int ldvt2, int[] idxc, int idxcOffset, int[] ctot, int ctotOffset, ref double[] z, int zOffset, ref int info)
    {
        int i;
        int j;
        int jc;
        int ktemp;
        int ctemp;
        int n;
        int m;
        int nlp1;
        int nlp2;
        int nrp1;
        int uStart;
        int u2Start;
        int uLast;
        int vtLast;
        int uColumn;
        int vtColumn;
        int qColumn;
        int qRow;
        int qTarget;
        double rho;
        double temp;

        // Each Base is offset - 1 for vectors and offset - 1 - ld for matrices, so element (i, j)
        // sits at i + j*ld + Base. For example, with ldu = 5 and uOffset = 0, uBase = -6, (1,1)
        // maps to index 0 and (2,3) maps to 2 + 15 - 6 = 11.
        int dBase = -1 + dOffset;
        int qBase = -1 - ldq + qOffset;
        int dsigmaBase = -1 + dsigmaOffset;
        int uBase = -1 - ldu + uOffset;
        int u2Base = -1 - ldu2 + u2Offset;
        int vtBase = -1 - ldvt + vtOffset;
        int vt2Base = -1 - ldvt2 + vt2Offset;
        int idxcBase = -1 + idxcOffset;
        int ctotBase = -1 + ctotOffset;
        int zBase = -1 + zOffset;

        // info holds the negated position of the bad argument. The second group of checks runs
        // after the first and can replace its code. On any error the reporter gets the positive
        // position and nothing is written.
        info = 0;
        if (nl < 1)
        {
            info = -1;
        }
        else if (nr < 1)
        {
            info = -2;
        }
        else if (sqre != 1 && sqre != 0)
        {
            info = -3;
        }

        // For example, nl = 3, nr = 2 and sqre = 1 give n = 6 rows for u, m = 7 columns for vt,
        // nlp1 = 4 and nlp2 = 5.
        n = nl + nr + 1;
        m = n + sqre;
        nlp1 = nl + 1;
        nlp2 = nl + 2;

        if (k < 1 || k > n)
        {
            info = -4;
        }
        else if (ldq < k)
        {
            info = -7;
        }
        else if (ldu < n)
        {
            info = -10;
        }
        else if (ldu2 < n)
        {
            info = -12;
        }
        else if (ldvt < m)
        {
            info = -14;
        }
        else if (ldvt2 < m)
        {
            info = -16;
        }
        if (info != 0)
        {
            errorReporter.hvl(StringTable.aaey(-1223543443), -info);
            return;
        }

        // With a single value, d(1) becomes |z(1)| and row 1 of vt2 is copied into row 1 of vt
        // (stride ldvt2 walks along a row). Column 1 of u2 becomes column 1 of u, negated when
        // z(1) is zero or negative.
        if (k == 1)
        {
            d[1 + dBase] = Math.Abs(z[1 + zBase]);
            vectorCopier.lhh(m, vt2, 1 + ldvt2 + vt2Base, ldvt2, ref vt, 1 + ldvt + vtBase, ldvt);
            if (z[1 + zBase] > 0d)
            {
                vectorCopier.lhh(n, u2, 1 + ldu2 + u2Base, 1, ref u, 1 + ldu + uBase, 1);
                return;
            }
            uStart = ldu + uBase;
            u2Start = ldu2 + u2Base;
            for (i = 1; i <= n; i++)
            {
                u[i + uStart] = -u2[i + u2Start];
            }
            return;
        }

        for (i = 1; i <= k; i++)
        {
            dsigma[i + dsigmaBase] = rounding.nhh(dsigma[i + dsigmaBase], dsigma[i + dsigmaBase]) - dsigma[i + dsigmaBase];
        }

        // Column 1 of q keeps a copy of the incoming z, because z is rescaled and later
        // overwritten. The rebuild loop below reads q(i,1).
        vectorCopier.lhh(k, z, zOffset, 1, ref q, qOffset, 1);

        rho = normCalculator.__ncddc21be9d1ca4e0a20d6817(k, z, zOffset, 1);
        matrixScaler.lbv(StringTable.aaey(-1223544968), 0, 0, rho, 1d, k, 1, ref z, zOffset, k, ref info);
        // The value is squared only after the scaling call, so every secular solve receives the
        // square of what normCalculator returned.
        rho *= rho;

        for (j = 1; j <= k; j++)
        {
            // Each j fills column j of u, column j of vt and d(j). A non-zero info stops the loop
            // at once and leaves later columns as they were.
            secularSolver.sgz(k, j, dsigma, dsigmaOffset, z, zOffset, ref u, 1 + j * ldu + uBase, rho, ref d[j + dBase], ref vt, 1 + j * ldvt + vtBase, ref info);
            if (info != 0)
            {
                return;
            }
        }

        uLast = k * ldu + uBase;
        vtLast = k * ldvt + vtBase;
        // Rebuilds each z(i) starting from u(i,k)*vt(i,k). It then multiplies by
        // u(i,j)*vt(i,j)/((dsigma(i)-dsigma(j'))(dsigma(i)+dsigma(j'))), where j' is j for j below
        // i and j+1 from i on, so index i itself is skipped. For example, with k = 3 and i = 2 the
        // factors use j' = 1 and j' = 3. Equal dsigma entries would divide by zero.
        for (i = 1; i <= k; i++)
        {
            z[i + zBase] = u[i + uLast] * vt[i + vtLast];
            for (j = 1; j <= i - 1; j++)
            {
                z[i + zBase] = z[i + zBase] * (u[i + j * ldu + uBase] * vt[i + j * ldvt + vtBase] / (dsigma[i + dsigmaBase] - dsigma[j + dsigmaBase]) / (dsigma[i + dsigmaBase] + dsigma[j + dsigmaBase]));
            }
            for (j = i; j <= k - 1; j++)
            {
                z[i + zBase] = z[i + zBase] * (u[i + j * ldu + uBase] * vt[i + j * ldvt + vtBase] / (dsigma[i + dsigmaBase] - dsigma[j + 1 + dsigmaBase]) / (dsigma[i + dsigmaBase] + dsigma[j + 1 + dsigmaBase]));
            }
            // The magnitude is the square root of the product's absolute value, and adn.koa
            // combines it with the saved original z(i) in q(i,1).
            z[i + zBase] = adn.koa(Math.Sqrt(Math.Abs(z[i + zBase])), q[i + ldq + qBase]);
        }

        // For column i, vt(j,i) becomes z(j)/u(j,i)/vt(j,i), u(1,i) becomes -1 and u(j,i) becomes
        // dsigma(j)*vt(j,i). q column i is then that u column divided by its norm, with row 1
        // taken directly and rows 2..k taken from u rows idxc(j). At i = 1 this overwrites q
        // column 1, so the z loop above must finish first.
        for (i = 1; i <= k; i++)
        {
            vt[1 + i * ldvt + vtBase] = z[1 + zBase] / u[1 + i * ldu + uBase] / vt[1 + i * ldvt + vtBase];
            u[1 + i * ldu + uBase] = -1d;
            vtColumn = i * ldvt + vtBase;
            uColumn = i * ldu + uBase;
            for (j = 2; j <= k; j++)
            {
                vt[j + vtColumn] = z[j + zBase] / u[j + uColumn] / vt[j + vtColumn];
                u[j + uColumn] = dsigma[j + dsigmaBase] * vt[j + vtColumn];
            }
            temp = normCalculator.__ncddc21be9d1ca4e0a20d6817(k, u, 1 + i * ldu + uBase, 1);
            q[1 + i * ldq + qBase] = u[1 + i * ldu + uBase] / temp;
            qColumn = i * ldq + qBase;
            for (j = 2; j <= k; j++)
            {
                jc = idxc[j + idxcBase];
                q[j + qColumn] = u[jc + i * ldu + uBase] / temp;
            }
        }

        // When k is 2, the whole n-by-k u comes from one product of u2 and q. Otherwise ctot
        // selects column blocks, and rows 1..nl, row nlp1 and rows nlp2..n are formed separately.
        if (k == 2)
        {
            matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), n, k, k, 1d, u2, u2Offset, ldu2, q, qOffset, ldq, 0d, ref u, uOffset, ldu);
        }
        else
        {
            if (ctot[1 + ctotBase] > 0)
            {
                // Rows 1..nl use the ctot(1) columns of u2 starting at column 2, together with the
                // matching rows of q. Coefficient 0 replaces the old u contents. The ctot(3) block
                // starting at 2 + ctot(1) + ctot(2) is then added with coefficient 1. For example,
                // with ctot = (2, 1, 1) the first block is columns 2..3 and the added block starts
                // at column 5.
                matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), nl, k, ctot[1 + ctotBase], 1d, u2, 1 + 2 * ldu2 + u2Base, ldu2, q, 2 + ldq + qBase, ldq, 0d, ref u, 1 + ldu + uBase, ldu);
                if (ctot[3 + ctotBase] > 0)
                {
                    ktemp = 2 + ctot[1 + ctotBase] + ctot[2 + ctotBase];
                    matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), nl, k, ctot[3 + ctotBase], 1d, u2, 1 + ktemp * ldu2 + u2Base, ldu2, q, ktemp + ldq + qBase, ldq, 1d, ref u, 1 + ldu + uBase, ldu);
                }
            }
            else if (ctot[3 + ctotBase] > 0)
            {
                ktemp = 2 + ctot[1 + ctotBase] + ctot[2 + ctotBase];
                matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), nl, k, ctot[3 + ctotBase], 1d, u2, 1 + ktemp * ldu2 + u2Base, ldu2, q, ktemp + ldq + qBase, ldq, 0d, ref u, 1 + ldu + uBase, ldu);
            }
            else
            {
                // When both counts are zero, rows 1..nl of u are copied from u2 instead of
                // multiplied.
                matrixCopier.tpt(StringTable.aaey(-1223545210), nl, k, u2, u2Offset, ldu2, ref u, uOffset, ldu);
            }

            // Row nlp1 of u receives row 1 of q across all k columns.
            vectorCopier.lhh(k, q, 1 + ldq + qBase, ldq, ref u, nlp1 + ldu + uBase, ldu);

            // Rows nlp2..n use the nr lower rows of u2 over the ctot(2) + ctot(3) columns that
            // start at 2 + ctot(1). With ctot = (2, 1, 1) that is 2 columns starting at column 4.
            ktemp = 2 + ctot[1 + ctotBase];
            ctemp = ctot[2 + ctotBase] + ctot[3 + ctotBase];
            matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), nr, k, ctemp, 1d, u2, nlp2 + ktemp * ldu2 + u2Base, ldu2, q, ktemp + ldq + qBase, ldq, 0d, ref u, nlp2 + ldu + uBase, ldu);
        }

        // q is reused here: row i now holds column i of vt divided by its norm, with entries 2..k
        // permuted by idxc. The u products above must therefore already be complete.
        qRow = ldq + qBase;
        for (i = 1; i <= k; i++)
        {
            temp = normCalculator.__ncddc21be9d1ca4e0a20d6817(k, vt, 1 + i * ldvt + vtBase, 1);
            q[i + qRow] = vt[1 + i * ldvt + vtBase] / temp;
            for (j = 2; j <= k; j++)
            {
                jc = idxc[j + idxcBase];
                q[i + j * ldq + qBase] = vt[jc + i * ldvt + vtBase] / temp;
            }
        }

        if (k == 2)
        {
            matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), k, m, k, 1d, q, qOffset, ldq, vt2, vt2Offset, ldvt2, 0d, ref vt, vtOffset, ldvt);
            return;
        }

        // Columns 1..nlp1 of vt come from the first 1 + ctot(1) rows of vt2. The ctot(3) block at
        // row 2 + ctot(1) + ctot(2) is added only when that row index is within ldvt2.
        ktemp = 1 + ctot[1 + ctotBase];
        matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), k, nlp1, ktemp, 1d, q, 1 + ldq + qBase, ldq, vt2, 1 + ldvt2 + vt2Base, ldvt2, 0d, ref vt, 1 + ldvt + vtBase, ldvt);

        ktemp = 2 + ctot[1 + ctotBase] + ctot[2 + ctotBase];
        if (ktemp <= ldvt2)
        {
            matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), k, nlp1, ctot[3 + ctotBase], 1d, q, 1 + ktemp * ldq + qBase, ldq, vt2, ktemp + ldvt2 + vt2Base, ldvt2, 1d, ref vt, 1 + ldvt + vtBase, ldvt);
        }

        // When ctot(1) > 0, q column 1 and vt2 row 1 (columns nlp2..m) are copied to index 1 +
        // ctot(1). The block used for the last nr + sqre columns then starts there and runs on
        // without gaps. With ctot(1) = 2 that index is 3.
        ktemp = ctot[1 + ctotBase] + 1;
        nrp1 = nr + sqre;
        if (ktemp > 1)
        {
            qTarget = ktemp * ldq + qBase;
            qRow = ldq + qBase;
            for (i = 1; i <= k; i++)
            {
                q[i + qTarget] = q[i + qRow];
            }
            for (i = nlp2; i <= m; i++)
            {
                vt2[ktemp + i * ldvt2 + vt2Base] = vt2[1 + i * ldvt2 + vt2Base];
            }
        }

        ctemp = 1 + ctot[2 + ctotBase] + ctot[3 + ctotBase];
        matrixMultiplier.iou(StringTable.aaey(-1223545029), StringTable.aaey(-1223545029), k, nrp1, ctemp, 1d, q, 1 + ktemp * ldq + qBase, ldq, vt2, ktemp + nlp2 * ldvt2 + vt2Base, ldvt2, 0d, ref vt, 1 + nlp2 * ldvt + vtBase, ldvt);
    }
}
