#!/usr/bin/env bash
# Starts the launcher with the stand-ins it needs, on the addresses that 001_Launcher/launcher.json
# names: the patch host serving a folder of game files (127.0.0.1:5180), optionally a second one
# serving a launcher update (127.0.0.1:5181), the identity server (127.0.0.1:5182) signing in one
# account, keeping its sign-ins in stubs/IdentityServer/bin/Debug/net10.0/tokens.json so that the
# next start restores the session, and the launcher host in this terminal. Quitting the launcher stops them all.
#   stubs/start.sh GAME_FILES_FOLDER [LAUNCHER_UPDATE_FOLDER]
set -euo pipefail
game=$(realpath "${1:?usage: stubs/start.sh GAME_FILES_FOLDER [LAUNCHER_UPDATE_FOLDER]}")
update=${2:+$(realpath "$2")}
cd "$(dirname "$0")/.."
command -v 7zz >/dev/null || { echo "7zz is needed: apt-get install 7zip" >&2; exit 1; }

for project in PatchHost IdentityServer LauncherHost; do
  dotnet build "stubs/$project/$project.csproj" -nologo -v quiet >/dev/null
done
bin() { echo "stubs/$1/bin/Debug/net10.0/$1.dll"; }

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
dotnet "$(bin PatchHost)" "$game" 5180 PatchList.7z & pids+=($!)
if [ -n "$update" ]; then
  dotnet "$(bin PatchHost)" "$update" 5181 PatchList.7z & pids+=($!)
fi
dotnet "$(bin IdentityServer)" 5182 player-1 "Player One" player.one@example.com \
  "$(dirname "$(bin IdentityServer)")/tokens.json" & pids+=($!)
sleep 2
dotnet "$(bin LauncherHost)"
