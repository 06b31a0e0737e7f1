/*
 * Inspects exceptions to tell how they arose. IsInnerMissing walks to the innermost exception and
 * checks whether any of its stack frames was running inside a catch or fault handler when it
 * threw. IsImplicit decides whether a SystemException was raised by the runtime rather than built
 * by its throwing method, by scanning that method's IL for a newobj of the exception's own type.
 * The scan relies on ReadOpCode and ReadOperand moving one shared position through the IL bytes.
 * Opcodes are looked up in a table that InitOpCodeDictionary builds lazily.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace Siemens.Automation.Diagnostics.Client.CallStack
{
    /// <summary>
    /// This class provides several tools for exceptions analyses.
    /// </summary>
    internal static class ExceptionHelper
    {
        /// <summary>
        /// This method analyses if the exception has an inner exception (without outer exception).
        /// </summary>
        /// <param name="exception">exception which should be checked</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool IsInnerMissing(Exception exception)
        {
            try
            {
                // Following InnerException to its end means the stack trace analysed belongs to
                // the first exception thrown in the chain.
                Exception innerMostException = exception;

                // Get the innermost exception.
                while (innerMostException.InnerException != null)
                {
                    innerMostException = innerMostException.InnerException;
                }

                // Get the StackTrace of the innermost exception.
                StackTrace stackTrace = new StackTrace(innerMostException);

                if (stackTrace.GetFrames() != null)
                {
                    foreach (var stackFrame in stackTrace.GetFrames())
                    {
                        // Get the IL offset where the exception happened in this frame.
                        int procProcedureExceptionOffset = stackFrame.GetILOffset();

                        // Frames are scanned from the throw point outward. The scan stops at this
                        // method's own frame, or at a frame whose method has no IL body, because
                        // neither can be matched against handler ranges.
                        if (!stackFrame.GetMethod().Equals(typeof(ExceptionHelper).GetMethod("IsInnerMissing")) && stackFrame.GetMethod().GetMethodBody() != null)
                        {
                            foreach (var procExceptionHandlingClause in stackFrame.GetMethod().GetMethodBody().ExceptionHandlingClauses)
                            {
                                // return true if the exception comes from a catch or fault block
                                if (procExceptionHandlingClause.Flags == ExceptionHandlingClauseOptions.Clause
                                    || procExceptionHandlingClause.Flags == ExceptionHandlingClauseOptions.Fault)
                                {
                                    // A frame counts when its IL offset lies in [HandlerOffset,
                                    // HandlerOffset + HandlerLength). For example, HandlerOffset
                                    // 0x20 with HandlerLength 0x10 covers offsets 0x20 to 0x2F.
                                    // Finally and filter clauses are not considered.
                                    if (procProcedureExceptionOffset >= procExceptionHandlingClause.HandlerOffset
                                        && procProcedureExceptionOffset < (procExceptionHandlingClause.HandlerOffset + procExceptionHandlingClause.HandlerLength))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while reflecting over the frames is treated as not inside a handler.
                return false;
            }

            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool IsImplicit(Exception e)
        {
            // An exception that wraps another is never treated as implicit.
            if (e.InnerException != null)
            {
                return false;
            }

            // Only types deriving from SystemException qualify. SystemException itself is not a
            // subclass of itself, so it returns false here.
            if (!e.GetType().IsSubclassOf(typeof(SystemException)))
            {
                return false;
            }

            try
            {
                Type exceptionType = e.GetType();

                // Without a throwing method, declaring type or module there is no IL to inspect,
                // so the exception is assumed to come from the runtime.
                if (e.TargetSite == null)
                {
                    return true;
                }

                if (e.TargetSite.DeclaringType == null)
                {
                    return true;
                }

                if (e.TargetSite.DeclaringType.Module == null)
                {
                    return true;
                }

                Module currentModule = e.TargetSite.DeclaringType.Module;

                InitOpCodeDictionary();

                // GetMethodBody can yield null for methods without IL. The resulting failure is
                // handled by the catch below.
                byte[] ilAsByteArray = e.TargetSite.GetMethodBody().GetILAsByteArray();

                // Parse the operation codes from the method's raw MSIL.
                int position = 0;
                // Each pass reads one opcode and then its operand, which leaves position on the
                // next instruction. A misparse throws and ends in the catch.
                while (position < ilAsByteArray.Length)
                {
                    OpCode code = ReadOpCode(ilAsByteArray, ref position);
                    byte[] operand = ReadOperand(code, ilAsByteArray, ref position);

                    if (code == OpCodes.Newobj)
                    {
                        // The newobj operand is a 4-byte metadata token for a constructor.
                        // Resolving it in the throwing method's module gives that constructor,
                        // whose ReflectedType is compared with the thrown type. A match means the
                        // method builds the exception itself, so it is explicit.
                        int token = BitConverter.ToInt32(operand, 0);
                        if (currentModule.ResolveMember(token).ReflectedType == exceptionType)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If the IL cannot be read or decoded, only NullReferenceException is still
                // classed as implicit. Every other type returns false.
                if (ex != null)
                {
                    if (e.GetType() == typeof(NullReferenceException))
                    {
                        return true;
                    }

                    return false;
                }
            }

            // Reaching the end of the IL without a matching newobj means the method never
            // constructs this type directly.
            return true;
        }

        /// <summary>
        /// Builds a lookup of every OpCodes field keyed by OpCode.Value. One-byte opcodes use their
        /// byte value, and two-byte opcodes use their combined 16-bit value as a short.
        /// </summary>
        private static Dictionary<short, OpCode> InitOpCodeDictionary()
        {
            // The dictionary contains all OPCodes which are possible.
            Dictionary<short, OpCode> allOpCodes = new Dictionary<short, OpCode>();

            // The OpCodes class contains one field per MSIL instruction.
            var availableOpCodes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (var availableOpCode in availableOpCodes)
            {
                // Only consider the field type when it contains an object of the type OpCode.
                if (typeof(OpCode).IsAssignableFrom(availableOpCode.FieldType))
                {
                    OpCode value = (OpCode)availableOpCode.GetValue(null);

                    // Adds the value to the dictionary.
                    allOpCodes.Add(value.Value, value);
                }
            }

            return allOpCodes;
        }

        private static OpCode ReadOpCode(byte[] ilBytes, ref int position)
        {
            // Checking before each index turns a truncated IL stream into EndOfStreamException
            // instead of an index error.
            if (position >= ilBytes.Length)
            {
                throw new EndOfStreamException();
            }

            byte op = ilBytes[position++];

            // 0xFE is the prefix byte of two-byte CIL opcodes, so it is never looked up alone.
            if (op != 0xFE && s_Opcodes.Value.ContainsKey(op))
            {
                return s_Opcodes.Value[op];
            }
            else
            {
                if (position >= ilBytes.Length)
                {
                    throw new EndOfStreamException();
                }

                // The prefix and the following byte form the 16-bit opcode, cast to short to match
                // OpCode.Value. For example, 0xFE then 0x01 gives 0xFE01, which is negative as a
                // short.
                short index = (short)((0x100 * op) + ilBytes[position++]);

                if (s_Opcodes.Value.ContainsKey(index))
                {
                    return s_Opcodes.Value[index];
                }
                else
                {
                    // An unknown byte sequence propagates as an exception to the catch in
                    // IsImplicit.
                    throw new InvalidDataException();
                }
            }
        }

        private static byte[] ReadOperand(OpCode opCode, byte[] ilBytes, ref int position)
        {
            // The amount of bytes which will be extracted.
            int operandSize = 0;

            switch (opCode.OperandType)
            {
                case OperandType.InlineSwitch:
                    // The switch operand is a 4-byte case count followed by one 4-byte target per
                    // case. Position has not yet moved past the count, so the count is included: a
                    // count of 3 gives 4 * (3 + 1) = 16 bytes.
                    operandSize = 4 * (BitConverter.ToInt32(ilBytes, position) + 1);
                    break;
                case OperandType.InlineNone:
                    operandSize = 0;
                    break;

                case OperandType.ShortInlineBrTarget:
                case OperandType.ShortInlineI:
                case OperandType.ShortInlineVar:
                    operandSize = 1;
                    break;

                case OperandType.InlineVar:
                    operandSize = 2;
                    break;

                case OperandType.InlineI8:
                case OperandType.InlineR:
                    operandSize = 8;
                    break;

                // Tokens, 32-bit integers, 32-bit floats and long branch targets all take 4 bytes.
                default:
                    operandSize = 4;
                    break;
            }

            // This is checked before copying, so a truncated operand throws rather than partly
            // advancing position.
            if ((position + operandSize) > ilBytes.Length)
            {
                throw new EndOfStreamException();
            }

            byte[] operand = new byte[operandSize];
            int offset = 0;
            // Copies byte by byte and moves position past the operand, leaving it on the next
            // opcode.
            while (operandSize-- > 0)
            {
                operand[offset++] = ilBytes[position++];
            }

            return operand;
        }

#pragma warning disable SF04953
        /// <summary>
        /// Lazy builds the opcode table once, on the first ReadOpCode call, and shares it across
        /// threads.
        /// </summary>
        private static readonly Lazy<Dictionary<short, OpCode>> s_Opcodes = new Lazy<Dictionary<short, OpCode>>(InitOpCodeDictionary);
#pragma warning restore SF04953
    }
}
