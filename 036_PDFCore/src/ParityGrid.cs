/*
 * Computes a binary convolution: each output bit is an XOR over the current input and the previous
 * Depth − 1 inputs, weighted by one Height × Width matrix per delay. history stores those inputs
 * with the newest at index 0. Transform evaluates a candidate input against a copy of history and
 * leaves history unchanged. TransformAndShift evaluates and then commits the input, while Push
 * overwrites the newest stored row without shifting. Clone shares the matrices but copies history.
 */
using System;

internal class ParityGrid : ICloneable {
    private readonly bool[][][] matrices;
    public readonly int Height;
    public readonly int Width;
    public readonly int Depth;
    private bool[][] history;

    public ParityGrid(bool[][][] matrices) {
        this.matrices = matrices;
        Depth = this.matrices.Length;
        if (Depth == 0) {
            throw new Exception(StringTable.Get("", 62361));
        }
        Height = this.matrices[0].Length;
        Width = this.matrices[0][0].Length;
        if (Width == 0) {
            throw new Exception(StringTable.Get("", 60623));
        }
        if (Height == 0) {
            throw new Exception(StringTable.Get("", 58925));
        }
        // history starts all false, as if only zero inputs had come before.
        history = new bool[Depth][];
        for (int level = 0; level < Depth; level++) {
            history[level] = new bool[Width];
        }
    }

    public object Clone() {
        ParityGrid copy = new ParityGrid(matrices);
        copy.history = ArrayUtil.Clone2D(history);
        return copy;
    }

    public bool[] Transform(bool[] input) {
        CheckLength(input);
        bool[][] state = ArrayUtil.Clone2D(history);
        ShiftDown(state);
        SetFirstRow(state, input);
        return Multiply(state);
    }

    public void Push(bool[] input) {
        CheckLength(input);
        SetFirstRow(history, input);
    }

    public bool[] TransformAndShift(bool[] input) {
        bool[] result = Transform(input);
        ShiftDown(history);
        SetFirstRow(history, input);
        return result;
    }

    private void CheckLength(bool[] input) {
        if (input.Length != Width) {
            throw new Exception(StringTable.Get("", 57404));
        }
    }

    private static void ShiftDown(bool[][] state) {
        for (int row = state.Length - 1; row > 0; row--) {
            for (int column = 0; column < state[0].Length; column++) {
                state[row][column] = state[row - 1][column];
            }
        }
    }

    private static void SetFirstRow(bool[][] state, bool[] input) {
        for (int column = 0; column < state[0].Length; column++) {
            state[0][column] = input[column];
        }
    }

    /// <summary>
    /// result[row] is the XOR, over every level and column, of matrices[level][row][column] AND
    /// state[level][column]. With Depth 2, Width 1, Height 1 and both matrices [[true]], the output
    /// is the new input XOR the previous one.
    /// </summary>
    private bool[] Multiply(bool[][] state) {
        bool[] result = new bool[Height];
        for (int level = 0; level < Depth; level++) {
            for (int row = 0; row < Height; row++) {
                for (int column = 0; column < Width; column++) {
                    if (matrices[level][row][column]) {
                        result[row] ^= state[level][column];
                    }
                }
            }
        }
        return result;
    }
}
