/*
 * Pairs a PtSessionStatus with a byte array; record equality compares that array by reference, not
 * by contents.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record PtSessionStatusUpdateDto(PtSessionStatus Status, byte[] RowVersion);
