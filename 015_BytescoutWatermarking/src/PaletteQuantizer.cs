/// <summary>
/// Builds a 256-colour palette from a buffer of 3-byte pixels by training 256 neurons as a
/// self-organising map. Each neuron holds three channel values and an index slot. BuildColorTable
/// runs the steps in the order they need: TrainNetwork pulls the winning neuron and its neighbours
/// toward sampled pixels, UnbiasNetwork drops the fixed-point fraction and numbers the neurons,
/// SortNetworkByGreen orders them by the middle channel and fills segmentStart, and GetColorTable
/// emits the bytes. SearchNearestIndex relies on that sorted state to map a colour to a palette
/// index. The neurons, bias and frequency arrays are shared mutable state across all these calls.
/// </summary>
internal class PaletteQuantizer {
  protected static readonly int PaletteSize;
  protected static readonly int FirstPrime;
  protected static readonly int SecondPrime;
  protected static readonly int ThirdPrime;
  protected static readonly int FourthPrime;
  protected static readonly int ImageSizeThreshold;
  protected static readonly int MaxPaletteIndex;
  protected static readonly int BitShift;
  protected static readonly int SamplingDivisor;
  protected static readonly int ScaleShift;
  protected static readonly int FixedPointOne;
  protected static readonly int GainShift;
  protected static readonly int GainOne;
  protected static readonly int DecayShift;
  protected static readonly int DecayIncrement;
  protected static readonly int BiasDecrement;
  protected static readonly int SegmentCount;
  protected static readonly int RadiusShift;
  protected static readonly int RadiusBase;
  protected static readonly int MaxRadiusScale;
  protected static readonly int RadiusDecayDivisor;
  protected static readonly int AlphaShift;
  protected static readonly int AlphaOne;
  /// <summary>
  /// Set at the start of each TrainNetwork run from the sampling factor; it controls how fast alpha
  /// shrinks.
  /// </summary>
  protected int alphaDecayDivisor;
  protected static readonly int RadiusBiasShift;
  protected static readonly int RadiusBias;
  protected static readonly int AlphaRadiusShift;
  protected static readonly int AlphaRadiusBias;
  protected byte[] pixelBytes;
  protected int pixelLength;
  protected int samplingFactor;
  /// <summary>
  /// Four ints per neuron. Slots 0 to 2 hold the channel values, with 4 fractional bits during
  /// training and whole 0 to 255 values after UnbiasNetwork. Slot 3 holds the palette index only
  /// after UnbiasNetwork.
  /// </summary>
  protected int[][] neurons;
  /// <summary>
  /// For each middle-channel value 0 to 255, the sorted position where SearchNearestIndex starts
  /// walking. It is filled only by SortNetworkByGreen.
  /// </summary>
  protected int[] segmentStart = new int[256];
  /// <summary>
  /// Bias and frequency are 16-bit fixed-point counters used only by FindWinningNeuron to penalise
  /// neurons that win often.
  /// </summary>
  protected int[] bias = new int[PaletteSize];
  protected int[] frequency = new int[PaletteSize];
  /// <summary>
  /// Sized 32, which is the starting rad. Rad only shrinks during training, so indexes below rad
  /// stay in range.
  /// </summary>
  protected int[] radiusPowers = new int[SegmentCount];
  /// <summary>
  /// Pixels are read as consecutive 3-byte groups, and length is a byte count.
  /// </summary>
  public PaletteQuantizer(byte[] pixels, int length, int sampling) {
    pixelBytes = pixels;
    pixelLength = length;
    samplingFactor = sampling;
    neurons = new int[PaletteSize][];
    for (int i = 0; i < PaletteSize; i++) {
      neurons[i] = new int[4];
      int[] neuron = neurons[i];
      // The shift amount is BitShift + 8 = 12, so the value is (i << 12) / 256 = 16 * i. Neuron i
      // therefore starts as grey level i with 4 fractional bits, giving an even grey ramp.
      neuron[0] = neuron[1] = neuron[2] = (i << BitShift + 8) / PaletteSize;
      // 65536 / 256 = 256 for every neuron.
      frequency[i] = FixedPointOne / PaletteSize;
      bias[i] = 0;
    }
  }
  /// <summary>
  /// Inverts the permutation held in slot 3, so table entry j comes from the neuron whose slot 3 is
  /// j. This matches the values SearchNearestIndex returns. The result is 768 bytes, three per
  /// entry in slot order 0, 1, 2. It needs slot 3 to be a permutation of 0 to 255, which
  /// UnbiasNetwork sets.
  /// </summary>
  public byte[] GetColorTable() {
    byte[] colorMap = new byte[3 * PaletteSize];
    int[] order = new int[PaletteSize];
    for (int i = 0; i < PaletteSize; i++) {
      order[neurons[i][3]] = i;
    }
    for (int k = 0, i = 0; i < PaletteSize; i++) {
      int index = order[i];
      colorMap[k++] = (byte)neurons[index][0];
      colorMap[k++] = (byte)neurons[index][1];
      colorMap[k++] = (byte)neurons[index][2];
    }
    return colorMap;
  }
  /// <summary>
  /// Selection sort on slot 1 that swaps array contents, not references. It also records in
  /// segmentStart where each middle-channel value's run sits in the sorted order.
  /// </summary>
  public void SortNetworkByGreen() {
    int previousColor = 0;
    int startPosition = 0;
    for (int i = 0; i < PaletteSize; i++) {
      int[] current = neurons[i];
      int smallestPosition = i;
      int smallestValue = current[1];
      for (int j = i + 1; j < PaletteSize; j++) {
        int[] candidate = neurons[j];
        if (candidate[1] < smallestValue) {
          smallestPosition = j;
          smallestValue = candidate[1];
        }
      }
      int[] smallest = neurons[smallestPosition];
      if (i != smallestPosition) {
        int swap;
        swap = smallest[0];
        smallest[0] = current[0];
        current[0] = swap;
        swap = smallest[1];
        smallest[1] = current[1];
        current[1] = swap;
        swap = smallest[2];
        smallest[2] = current[2];
        current[2] = swap;
        swap = smallest[3];
        smallest[3] = current[3];
        current[3] = swap;
      }
      if (smallestValue != previousColor) {
        // Addition binds tighter than the shift, so the entry gets the midpoint of the finished
        // run. For example, sorted values 0, 0, 5 reach i = 2 with value 5: segmentStart[0]
        // becomes (0 + 2) >> 1 = 1, and segmentStart[1..4] become 2.
        segmentStart[previousColor] = startPosition + i >> 1;
        for (int j = previousColor + 1; j < smallestValue; j++) {
          segmentStart[j] = i;
        }
        previousColor = smallestValue;
        startPosition = i;
      }
    }
    // Closes the last run at the midpoint with 255, and points every higher value at the last
    // position.
    segmentStart[previousColor] = startPosition + MaxPaletteIndex >> 1;
    for (int j = previousColor + 1; j < 256; j++) {
      segmentStart[j] = MaxPaletteIndex;
    }
  }
  public void TrainNetwork() {
    // Inputs under 1509 bytes are trained on every pixel.
    if (pixelLength < ImageSizeThreshold) {
      samplingFactor = 1;
    }
    // With sampling 10, the divisor is 30 + 9 / 3 = 33.
    alphaDecayDivisor = 30 + (samplingFactor - 1) / 3;
    byte[] pixels = pixelBytes;
    int position = 0;
    int limit = pixelLength;
    // For example, 300000 bytes at sampling 10 give 10000 samples and delta 100, so alpha and
    // radius shrink after every 100 samples.
    int samplePixels = pixelLength / (3 * samplingFactor);
    int delta = samplePixels / SamplingDivisor;
    int step;
    int alpha = AlphaOne;
    int radius = MaxRadiusScale;
    int rad = radius >> RadiusShift;
    if (rad <= 1) {
      rad = 0;
    }
    for (int i = 0; i < rad; i++) {
      // With rad 32 and alpha 1024, i = 1 gives 1024 * ((1024 - 1) * 256 / 1024) = 1024 * 255 =
      // 261120, just under AlphaRadiusBias.
      radiusPowers[i] = alpha * ((rad * rad - i * i) * RadiusBias / (rad * rad));
    }
    // Each prime tested is a prime that does not divide the length, so stepping by that many
    // pixels and wrapping visits every pixel before repeating. The last branch uses 503 without
    // testing it.
    if (pixelLength < ImageSizeThreshold) {
      step = 3;
    } else if (pixelLength % FirstPrime != 0) {
      step = 3 * FirstPrime;
    } else if (pixelLength % SecondPrime != 0) {
      step = 3 * SecondPrime;
    } else if (pixelLength % ThirdPrime != 0) {
      step = 3 * ThirdPrime;
    } else {
      step = 3 * FourthPrime;
    }
    int processed = 0;
    while (processed < samplePixels) {
      // The << 4 shift puts sample bytes on the same fixed-point scale as the neurons.
      int blue = (pixels[position] & 255) << BitShift;
      int green = (pixels[position + 1] & 255) << BitShift;
      int red = (pixels[position + 2] & 255) << BitShift;
      int winner = FindWinningNeuron(blue, green, red);
      AlterSingle(alpha, winner, blue, green, red);
      if (rad != 0) {
        AlterNeighbors(rad, winner, blue, green, red);
      }
      position += step;
      // Wraps past the end by the full byte length, so the offset keeps its phase within a 3-byte
      // group.
      if (position >= limit) {
        position -= pixelLength;
      }
      processed++;
      // Under 100 samples delta is 0; forcing it to 1 avoids a modulo by zero.
      if (delta == 0) {
        delta = 1;
      }
      if (processed % delta != 0) {
        continue;
      }
      // At sampling 1, alpha goes 1024 to 990. Radius goes 2048 to 1980, giving rad 30. Once rad
      // drops to 1, neighbour updates stop.
      alpha -= alpha / alphaDecayDivisor;
      radius -= radius / RadiusDecayDivisor;
      rad = radius >> RadiusShift;
      if (rad <= 1) {
        rad = 0;
      }
      for (int i = 0; i < rad; i++) {
        radiusPowers[i] = alpha * ((rad * rad - i * i) * RadiusBias / (rad * rad));
      }
    }
  }
  /// <summary>
  /// Expects unshifted 0 to 255 channel values and a completed BuildColorTable. It walks outward
  /// from segmentStart in both directions at once, using Manhattan distance.
  /// </summary>
  public int SearchNearestIndex(int blue, int green, int red) {
    // 1000 exceeds the largest possible distance of 3 * 255 = 765, so the first neuron checked
    // always sets best.
    int bestDistance = 1000;
    int best = -1;
    int up = segmentStart[green];
    int down = up - 1;
    while (up < PaletteSize || down >= 0) {
      if (up < PaletteSize) {
        int[] neuron = neurons[up];
        int distance = neuron[1] - green;
        // Neurons are sorted by slot 1, so once the middle-channel gap alone reaches bestDistance,
        // everything further this way is worse, and this direction stops.
        if (distance >= bestDistance) {
          up = PaletteSize;
        } else {
          up++;
          if (distance < 0) {
            distance = -distance;
          }
          int part = neuron[0] - blue;
          if (part < 0) {
            part = -part;
          }
          distance += part;
          // The partial sum is checked before the third channel is added, to skip work early.
          if (distance < bestDistance) {
            part = neuron[2] - red;
            if (part < 0) {
              part = -part;
            }
            distance += part;
            if (distance < bestDistance) {
              bestDistance = distance;
              best = neuron[3];
            }
          }
        }
      }
      if (down >= 0) {
        int[] neuron = neurons[down];
        int distance = green - neuron[1];
        if (distance >= bestDistance) {
          down = -1;
        } else {
          down--;
          if (distance < 0) {
            distance = -distance;
          }
          int part = neuron[0] - blue;
          if (part < 0) {
            part = -part;
          }
          distance += part;
          if (distance < bestDistance) {
            part = neuron[2] - red;
            if (part < 0) {
              part = -part;
            }
            distance += part;
            if (distance < bestDistance) {
              bestDistance = distance;
              best = neuron[3];
            }
          }
        }
      }
    }
    return best;
  }
  /// <summary>
  /// The order matters. Sorting needs 0 to 255 values in slot 1 to index segmentStart, and
  /// GetColorTable needs slot 3 filled by UnbiasNetwork.
  /// </summary>
  public byte[] BuildColorTable() {
    TrainNetwork();
    UnbiasNetwork();
    SortNetworkByGreen();
    return GetColorTable();
  }
  public void UnbiasNetwork() {
    for (int i = 0; i < PaletteSize; i++) {
      neurons[i][0] >>= BitShift;
      neurons[i][1] >>= BitShift;
      neurons[i][2] >>= BitShift;
      // Records the pre-sort position, which becomes the palette index once sorting moves the
      // contents.
      neurons[i][3] = i;
    }
  }
  /// <summary>
  /// Moves the neighbours on both sides of the winner toward the sample. The pull gets weaker with
  /// distance, following radiusPowers[m].
  /// </summary>
  protected void AlterNeighbors(int rad, int index, int blue, int green, int red) {
    // Low and high are exclusive bounds, clamped to -1 and 256 so that only indexes 0 to 255 are
    // touched.
    int low = index - rad;
    if (low < -1) {
      low = -1;
    }
    int high = index + rad;
    if (high > PaletteSize) {
      high = PaletteSize;
    }
    int up = index + 1;
    int down = index - 1;
    int m = 1;
    while (up < high || down > low) {
      // Both sides advance together, so m reaches at most rad - 1 and stays inside radiusPowers.
      int power = radiusPowers[m++];
      if (up < high) {
        int[] neuron = neurons[up++];
        try {
          // radiusPowers already include alpha and a 256 scale, so dividing by 2^18 gives a
          // fraction of at most 1.
          neuron[0] -= power * (neuron[0] - blue) / AlphaRadiusBias;
          neuron[1] -= power * (neuron[1] - green) / AlphaRadiusBias;
          neuron[2] -= power * (neuron[2] - red) / AlphaRadiusBias;
        } catch {
        }
      }
      if (down > low) {
        int[] neuron = neurons[down--];
        try {
          neuron[0] -= power * (neuron[0] - blue) / AlphaRadiusBias;
          neuron[1] -= power * (neuron[1] - green) / AlphaRadiusBias;
          neuron[2] -= power * (neuron[2] - red) / AlphaRadiusBias;
        } catch {
        }
      }
    }
  }
  /// <summary>
  /// Moves the neuron alpha/1024 of the way to the sample. For example, a value of 100, a sample of
  /// 200 and alpha 512 give 100 + 50 = 150.
  /// </summary>
  protected void AlterSingle(int alpha, int index, int blue, int green, int red) {
    int[] neuron = neurons[index];
    neuron[0] -= alpha * (neuron[0] - blue) / AlphaOne;
    neuron[1] -= alpha * (neuron[1] - green) / AlphaOne;
    neuron[2] -= alpha * (neuron[2] - red) / AlphaOne;
  }
  /// <summary>
  /// Finds the nearest neuron by Manhattan distance and also a bias-adjusted nearest. It returns
  /// the adjusted one, but credits the frequency win to the pure nearest.
  /// </summary>
  protected int FindWinningNeuron(int blue, int green, int red) {
    int bestDistance = int.MaxValue;
    int bestBiasDistance = bestDistance;
    int bestPosition = -1;
    int bestBiasPosition = bestPosition;
    for (int i = 0; i < PaletteSize; i++) {
      int[] neuron = neurons[i];
      int distance = neuron[0] - blue;
      if (distance < 0) {
        distance = -distance;
      }
      int part = neuron[1] - green;
      if (part < 0) {
        part = -part;
      }
      distance += part;
      part = neuron[2] - red;
      if (part < 0) {
        part = -part;
      }
      distance += part;
      if (distance < bestDistance) {
        bestDistance = distance;
        bestPosition = i;
      }
      // Subtraction binds first, so bias is shifted right by 12. One win costs 65536, which adds
      // 16 to that neuron's adjusted distance.
      int biasDistance = distance - (bias[i] >> ScaleShift - BitShift);
      if (biasDistance < bestBiasDistance) {
        bestBiasDistance = biasDistance;
        bestBiasPosition = i;
      }
      // Each neuron's frequency decays by 1/1024, and the decayed amount is returned to its bias.
      // At the starting frequency of 256 this is 0.
      int betaFrequency = frequency[i] >> DecayShift;
      frequency[i] -= betaFrequency;
      bias[i] += betaFrequency << GainShift;
    }
    frequency[bestPosition] += DecayIncrement;
    bias[bestPosition] -= BiasDecrement;
    return bestBiasPosition;
  }
  /// <summary>
  /// BiasDecrement is 65536 &lt;&lt; (10 - 10) = 65536, because subtraction binds tighter than the
  /// shift. MaxRadiusScale is 32 * 64 = 2048, giving a starting rad of 32.
  /// </summary>
  static PaletteQuantizer() {
    PaletteSize = 256;
    FirstPrime = 499;
    SecondPrime = 491;
    ThirdPrime = 487;
    FourthPrime = 503;
    ImageSizeThreshold = 3 * FourthPrime;
    MaxPaletteIndex = PaletteSize - 1;
    BitShift = 4;
    SamplingDivisor = 100;
    ScaleShift = 16;
    FixedPointOne = 1 << ScaleShift;
    GainShift = 10;
    GainOne = 1 << GainShift;
    DecayShift = 10;
    DecayIncrement = FixedPointOne >> DecayShift;
    BiasDecrement = FixedPointOne << GainShift - DecayShift;
    SegmentCount = PaletteSize >> 3;
    RadiusShift = 6;
    RadiusBase = 1 << RadiusShift;
    MaxRadiusScale = SegmentCount * RadiusBase;
    RadiusDecayDivisor = 30;
    AlphaShift = 10;
    AlphaOne = 1 << AlphaShift;
    RadiusBiasShift = 8;
    RadiusBias = 1 << RadiusBiasShift;
    AlphaRadiusShift = AlphaShift + RadiusBiasShift;
    AlphaRadiusBias = 1 << AlphaRadiusShift;
  }
}
