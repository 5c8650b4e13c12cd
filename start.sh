#!/usr/bin/env bash
# Starts the backend stand-in in the background and the UI's dev server in the foreground;
# Ctrl+C stops both.
set -e
cd "$(dirname "$0")"
dotnet build TempTrack.slnx
dotnet run --no-build --project stubs/TempTrack.Api &
trap 'kill $! 2>/dev/null' EXIT
dotnet run --no-build --project src/TempTrack.UI
