/*
 * Contract for an object carrying Reward items and a hook for when they are collected.
 */
using System.Collections.Generic;

public interface IHaveRewards
{
    List<Reward> rewards { get; }
    void OnCollected();
}
