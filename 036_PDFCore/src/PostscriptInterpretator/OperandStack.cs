/*
 * Implements a PostScript-style operand stack held in a list whose element 0 is the top. Push and
 * Pop move single objects. Copy, Dup, Exch, Index and Roll rearrange or duplicate entries in
 * place, and Copy, Index and Roll first take their integer operands off the same stack through
 * Pop. Duplicated entries are Clone results, not the same references. Failures surface as
 * underflow, type-check, range-check or overflow exceptions, with overflow measured against
 * MaxStackSize.
 */
using PostscriptInterpretator.PostscriptObjects;
using PostscriptInterpretator.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PostscriptInterpretator
{
    class OperandStack
    {
        /// <summary>
        /// Index 0 is the top of the stack, so every operation inserts and removes at the front,
        /// and the entry k places below the top is simply _stack[k].
        /// </summary>
        private List<PSObject> _stack = new List<PSObject>();
        /// <summary>
        /// The default limit is 100 entries; Push, Dup and Copy compare against it through
        /// MaxStackSize.
        /// </summary>
        private int _maxStackSize = 100;

        public OperandStack()
        {
        }

        public int MaxStackSize
        {
            get => _maxStackSize;
            set
            {
                _maxStackSize = value;
            }
        }

        public int Length
        {
            get => _stack.Count;
        }

        public void Push(PSObject obj)
        {
            _stack.Insert(0, obj);

            // The limit is checked after insertion, so the exception is raised as soon as the
            // count goes above MaxStackSize.
            if(Length > MaxStackSize)
            {
                throw new PSStackOverflowException();
            }
        }

        public void Copy()
        {
            string opName = "copy";

            if(_stack.Count == 0)
            {
                throw new StackUnderflowException(String.Format("Not enough elements in stack for {0} operation.", opName));
            }

            PSObject obj = Pop();

            // The count operand has already been popped here, so later checks measure the stack
            // without it.
            if(obj.Type !=PSObjectType.Numeric)
            {
                throw new TypeCheckException(String.Format("Operator {0}: operands has illegal types.", opName));
            }

            var op1 = obj as PSNumeric;

            if(!op1.IsInteger || op1.Value < 0)
            {
                throw new TypeCheckException(String.Format("Operator {0}: operands has illegal types.", opName));
            }

            int n = (int)op1.Value;

            // A count of zero consumes the operand and leaves the rest of the stack unchanged.
            if(n == 0)
            {
                return;
            }

            if(_stack.Count < n)
            {
                throw new StackUnderflowException(String.Format("Not enough elements in stack for {0} operation.", opName));
            }

            // Unlike Push and Dup, this checks for overflow before any entry is added.
            if(Length + n > MaxStackSize)
            {
                throw new PSStackOverflowException();
            }

            for (int i = 0; i < n; i++)
            {
                // Each insert shifts the source window down by one, so _stack[n - 1] names the
                // next original element each time; for top-first [a, b, c] and n = 2 the steps
                // give [b, a, b, c], then [a, b, a, b, c].
                _stack.Insert(0, _stack[n - 1].Clone());
            }
        }

        public void Dup()
        {
            if(_stack.Count == 0)
            {
                throw new StackUnderflowException("Not enough elements in stack for dup operation.");
            }

            _stack.Insert(0, _stack[0].Clone());

            if(Length > MaxStackSize)
            {
                throw new PSStackOverflowException();
            }
        }

        public void Exch()
        {
            if(_stack.Count < 2)
            {
                throw new StackUnderflowException("Not enough elements in stack for exch operation.");
            }

            // Reversing the first two entries swaps the top pair.
            _stack.Reverse(0, 2);
        }

        public void Index()
        {
            string opName = "index";

            if (_stack.Count == 0)
            {
                throw new StackUnderflowException(String.Format("Not enough elements in stack for {0} operation.", opName));
            }

            PSObject obj = Pop();

            if (obj.Type != PSObjectType.Numeric)
            {
                throw new TypeCheckException(String.Format("Operator {0}: operands has illegal types.", opName));
            }

            var op1 = obj as PSNumeric;

            if (!op1.IsInteger || op1.Value < 0)
            {
                throw new TypeCheckException(String.Format("Operator {0}: operands has illegal types.", opName));
            }

            int n = (int)op1.Value;

            // Depth n needs n + 1 entries; for top-first [a, b, c], operand 1 clones b and gives
            // [b, a, b, c].
            if (_stack.Count < n + 1)
            {
                throw new StackUnderflowException(String.Format("Not enough elements in stack for {0} operation.", opName));
            }

            _stack.Insert(0, _stack[n].Clone());
        }

        public PSObject Pop()
        {
            if(_stack.Count == 0)
            {
                throw new StackUnderflowException("You tried to pop from an empty stack");
            }

            PSObject obj = _stack[0];
            
            _stack.RemoveAt(0);

            return obj;
        }

        public void Roll()
        {
            string opName = "roll";

            if (_stack.Count < 2)
            {
                throw new StackUnderflowException(String.Format("Not enough elements in stack for {0} operation.", opName));
            }

            // The shift amount j is on top and the window size n lies below it.
            PSObject obj2 = Pop();
            PSObject obj1 = Pop();

            if(obj2.Type != PSObjectType.Numeric || obj1.Type != PSObjectType.Numeric)
            {
                throw new TypeCheckException(String.Format("Operator {0}: operands has illegal types.", opName));
            }

            var op1 = obj1 as PSNumeric;
            var op2 = obj2 as PSNumeric;

            if (!op1.IsInteger || !op2.IsInteger)
            {
                throw new TypeCheckException(String.Format("Operator {0}: operands has illegal types.", opName));
            }

            // A zero shift or a zero window returns at once, before the negative-n range check is
            // reached.
            if ( (op2.Value == 0) || (op1.Value == 0))
            {
                return;
            }

            if(op1.Value < 0)
            {
                throw new RangeCheckException(String.Format("Operator {0}: n must be a nonnegative integer.", opName));
            }

            if(_stack.Count < op1.Value)
            {
                throw new StackUnderflowException(String.Format("Not enough elements in stack for {0} operation.", opName));
            }

            int n = (int)op1.Value;

            // Each pass moves one entry by one position, so |j| passes are made.
            for (int i = 0; i < Math.Abs((int)op2.Value); i++)
            {
                PSObject obj;

                // Positive j moves the top into the deepest slot of the window: top-first [c, b,
                // a] with n = 3, j = 1 becomes [b, a, c], so a b c 3 1 roll gives c a b. Negative
                // j moves the deepest window entry to the top instead.
                if(op2.Value > 0)
                {
                    obj = _stack[0];
                    _stack.RemoveAt(0);
                    _stack.Insert(n - 1, obj);
                }
                else
                {
                    obj = _stack[n - 1];
                    _stack.RemoveAt(n - 1);
                    _stack.Insert(0, obj);
                }               
            }
        }
    }
}
