#!/usr/bin/env bash
# Installs from Debian's packages what building, testing and starting need.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete xvfb xauth >/dev/null
